/*
 * Handles the user input of the markup panel while a scene is being marked up, turning each
 * control event into calls on the owning ShadingForm and its ShadingPanel. Most handlers first
 * check that the form and its MarkupScene exist and that NoEvent is off, so code that fills the
 * controls does not set them off again. The tool buttons choose the markup mode; the viewpoint bar
 * and the add, delete and order buttons edit the scene's viewpoints, keeping a clone of the cut
 * planes in cutPlanes for undo. The 360 image boxes and arrows edit celestialSphereInfo and the
 * eye position. The comment grid keeps each SceneComment in its row's Tag, linked to a viewpoint
 * by Guid, and the target grid mirrors targetEntityIDs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Shading
{
    /// <summary>
    /// The event handlers of the markup panel's controls: the tool buttons, undo and redo, OK and
    /// cancel, the view buttons, the viewpoint bar, the comments, the target entities and the 360
    /// image.
    /// </summary>
    public partial class ShadingMarkupPanel : UserControl, IHelpTopic, IMoveFocusByEnterKey
    {
        #region マークアップ操作

        /// <summary>
        /// A tool button: it alone stays checked, its sub panel is shown and the shading panel
        /// takes the matching markup mode.
        /// </summary>
        private void MarkupButton_ButtonClick(object sender, EventArgs e)
        {
            // Non stays when the sender is none of the tool buttons; this local mode only decides
            // whether the select page is filled, while the mode sent to the form comes from
            // GetMarkupMode.
            MarkupMode mode = MarkupMode.Non;
            if (sender == this.selectButton) mode = MarkupMode.Select;
            else if (sender == this.textButton) mode = MarkupMode.Text;
            else if (sender == this.lineTextButton) mode = MarkupMode.LineText;
            else if (sender == this.measureButton) mode = MarkupMode.Measure;
            else if (sender == this.lineButton) mode = MarkupMode.Line;
            else if (sender == this.arrowButton) mode = MarkupMode.Arrow;
            else if (sender == this.largeArrowButton) mode = MarkupMode.LargeArrow;
            else if (sender == this.ellipseButton) mode = MarkupMode.Ellipse;
            else if (sender == this.rectangleButton) mode = MarkupMode.Rectangle;
            else if (sender == this.roundedRectangleButton) mode = MarkupMode.RoundedRectangle;
            else if (sender == this.cloudButton) mode = MarkupMode.Cloud;

            // The property compares with the checked buttons, which a click has already toggled,
            // so the buttons are reset first.
            this.selectButton.Checked = false;
            this.textButton.Checked = false;
            this.lineTextButton.Checked = false;
            this.measureButton.Checked = false;
            this.lineButton.Checked = false;
            this.arrowButton.Checked = false;
            this.largeArrowButton.Checked = false;
            this.ellipseButton.Checked = false;
            this.rectangleButton.Checked = false;
            this.roundedRectangleButton.Checked = false;
            this.cloudButton.Checked = false;
            // A sender that is not a FlatButton leaves every tool button unchecked.
            FlatButton button = sender as FlatButton;
            if (button != null)
            {
                button.Checked = true;
            }
            this.UpdateSubPagePanel();

            // Outside a markup session, with no MarkupScene, only the buttons and sub panel
            // change.
            if (this.ShadingForm != null && this.ShadingForm.MarkupScene != null)
            {
                this.ShadingForm.ChangeMarkupMode(this.GetMarkupMode(), true);
                if (mode == MarkupMode.Select)
                {
                    // The select page is filled from the items now in the panel, so its fields
                    // show their parameters.
                    this.SetSelectPage(this.ShadingForm.ShadingPanel.MarkupItems);
                }
                // Focus goes to the CG so that keys and mouse reach the drawing at once.
                this.ShadingForm.ShadingPanel.Focus();
            }
        }

        /// <summary>A sub panel changed a parameter: it goes to the selected items.</summary>
        private void MarkupItemParameterChanged(string key, string value)
        {
            // Parameters reach the items only in Select mode; in a drawing mode the change stays
            // on the sub panel.
            if (this.ShadingForm != null && this.MarkupMode == MarkupMode.Select)
            {
                this.ShadingForm.ShadingPanel.ParameterChangeMarkupItem(key, value);
            }
        }

        /// <summary>The route info check of a text panel: picking route info is a spuit mode.</summary>
        private void RouteInfoCheckedChange(object sender, EventArgs e)
        {
            if (this.ShadingForm != null && this.ShadingForm.MarkupScene != null)
            {
                // The mode is sent again from GetMarkupMode, so the new check state takes effect
                // at once.
                this.ShadingForm.ChangeMarkupMode(this.GetMarkupMode(), true);
            }
        }

        /// <summary>The route info settings of a text panel: the option settings dialog.</summary>
        private void RouteInfoSettingButtonClick(object sender, EventArgs e)
        {
            Application.ShowOptionSettingsDialog("ＣＧ", null);
        }

        private void UndoButton_ButtonClick(object sender, EventArgs e)
        {
            // The undo and redo buttons are refreshed after each step so they follow what is left
            // to undo or redo.
            this.ShadingForm.ShadingPanel.UndoMarkupItem();
            this.UpdateUndoRedoButton();
        }

        private void RedoButton_ButtonClick(object sender, EventArgs e)
        {
            this.ShadingForm.ShadingPanel.RedoMarkupItem();
            this.UpdateUndoRedoButton();
        }

        /// <summary>OK keeps the changes to the scene and ends the markup.</summary>
        private void OkButton_ButtonClick(object sender, EventArgs e)
        {
            // The markup cannot end while the panel is rendering; the warning is shown and the
            // session goes on.
            if (this.ShadingForm.ShadingPanel.IsRendering)
            {
                Application.MessageBox.ShowError(LanguageText.Shading.ShadingMarkup.Warning01);
                return;
            }
            this.ShadingForm.EndMarkupMode(true);
        }

        /// <summary>Cancel drops the changes to the scene and ends the markup.</summary>
        private void CancelButton_ButtonClick(object sender, EventArgs e)
        {
            if (this.ShadingForm.ShadingPanel.IsRendering)
            {
                Application.MessageBox.ShowError(LanguageText.Shading.ShadingMarkup.Warning01);
                return;
            }
            // OK and Cancel differ only in this argument: false ends the markup without keeping
            // the changes.
            this.ShadingForm.EndMarkupMode(false);
        }

        #endregion

        #region 視点

        /// <summary>The view may be moved for the time being; the markup items hide meanwhile.</summary>
        private void ViewButton_CheckedChange(object sender, EventArgs e)
        {
            if (this.NoEvent || this.ShadingForm == null || this.ShadingForm.MarkupScene == null)
            {
                return;
            }
            // ViewChange off means the button was just unchecked: the panel goes back to the
            // viewpoint's stored view and the hidden markup items return. Checking it changes only
            // the cursor here.
            if (!this.ViewChange)
            {
                // Back to the scene's viewpoint.
                this.ShadingForm.ShadingPanel.View = this.ShadingForm.MarkupScene.CurrentViewpoint.View;
                this.ShadingForm.ShadingPanel.RestoreMarkupItem();
            }
            // The cursor is updated in both cases, since it follows whether free view moving is
            // on.
            this.ShadingForm.ShadingPanel.UpdateMouseCursor();
        }

        /// <summary>The 360 image view: only turning is allowed while it is checked.</summary>
        private void ViewButtonImage360_CheckedChange(object sender, EventArgs e)
        {
            if (this.NoEvent || this.ShadingForm == null || this.ShadingForm.MarkupScene == null)
            {
                return;
            }
            // As with the view button, unchecking brings back the viewpoint's view and the markup
            // items.
            if (!this.ViewImage360Change)
            {
                this.ShadingForm.ShadingPanel.View = this.ShadingForm.MarkupScene.CurrentViewpoint.View;
                this.ShadingForm.ShadingPanel.RestoreMarkupItem();
            }
        }

        /// <summary>
        /// Changing the viewpoint: the view and cut planes are saved to take back on Escape, and
        /// the controller is shown while it lasts.
        /// </summary>
        private void FlatButtonChangeViewpoint_CheckedChange(object sender, EventArgs e)
        {
            if (this.ShadingForm == null)
            {
                return;
            }
            // ViewPointChange is read after the click has toggled it, so true means the mode has
            // just begun.
            bool isChecked = this.ViewPointChange;
            if (isChecked)
            {
                // The earlier snapshot moves to prevCutPlanes, and cutPlanes becomes a clone, so
                // later edits to the document's cut planes do not change what the undo button
                // restores.
                this.prevCutPlanes = this.cutPlanes;
                this.cutPlanes = this.ShadingForm.ShadingDocument.CutPlanes.Clone();
                this.flatButtonChangeViewpoint.ButtonText = this.defaultChangeVpText;
            }
            this.preChangedViewpoint = isChecked;
            this.ShadingForm.SetMarkupPanelViewpointChange(isChecked);
            // The markup items are shown again only when leaving the mode, and only inside a
            // markup session.
            if (!isChecked && this.ShadingForm.MarkupScene != null)
            {
                this.ShadingForm.ShadingPanel.RestoreMarkupItem();
            }
            this.ShadingForm.ShadingPanel.InvalidateAndRedraw();
        }

        /// <summary>Takes back the view changed since the viewpoint was entered.</summary>
        private void FlatButtonUndoViewpoint_ButtonClick(object sender, EventArgs e)
        {
            Scene scene = this.ShadingForm.MarkupScene;
            if (scene == null)
            {
                return;
            }
            // The view comes from the scene's current viewpoint and the cut planes from the clone
            // taken on entry or on the last viewpoint choice; a null or empty clone leaves the
            // document with no cut planes.
            this.ShadingForm.ShadingPanel.View = scene.CurrentViewpoint.View;
            this.ShadingForm.ShadingDocument.CutPlanes.Clear();
            if (this.cutPlanes != null && this.cutPlanes.Count != 0)
            {
                this.ShadingForm.ShadingDocument.CutPlanes.SetCutPlaneSettings(this.cutPlanes.GetCutPlaneSettings());
            }
            // The flag is updated even when no cut planes were set, so it follows the cleared set.
            this.ShadingForm.ShadingDocument.UpdateCutPlaneFlag();
            this.SetViewPointInfo(scene.CurrentViewpoint.View);
            this.ShadingForm.ShadingPanel.InvalidateAndRedraw();
        }

        /// <summary>
        /// Another viewpoint of the scene is chosen; -1 only stores what the current viewpoint
        /// shows (its cut planes) before the scene is read back.
        /// </summary>
        private void ViewpointsBar_SelectChanged(object sender, SelectNumberButtonEventArgs e)
        {
            Scene scene = this.ShadingForm == null ? null : this.ShadingForm.MarkupScene;
            if (scene == null)
            {
                return;
            }
            // The cut planes on screen are written into the viewpoint being left before the index
            // is checked, so an index of -1 only stores them and returns.
            SceneViewpoint current = scene.CurrentViewpoint;
            if (current != null)
            {
                current.CutPlaneSettings = this.ShadingForm.ShadingDocument.CutPlanes.GetCutPlaneSettings();
            }
            int index = e.Index;
            if (index < 0 || index >= scene.Viewpoints.Count)
            {
                return;
            }
            // An item still being drawn is dropped and the viewpoint change mode is turned off
            // before switching.
            this.ShadingForm.ShadingPanel.CancelMarkupItem();
            this.ViewPointChange = false;
            // ChangeSceneViewpoint puts the new viewpoint's cut planes on the document; the clone
            // taken next becomes what the undo button restores.
            this.ShadingForm.ChangeSceneViewpoint(scene, index);
            this.cutPlanes = this.ShadingForm.ShadingDocument.CutPlanes.Clone();
            this.SetViewPointInfo(scene.CurrentViewpoint.View);
            // The panel's markup mode is set again from the tool buttons after the switch.
            this.ShadingForm.ShadingPanel.MarkupMode = this.GetMarkupMode();
            this.UpdateUndoRedoButton();
        }

        /// <summary>Adds a viewpoint from the present view, with no markup, and chooses it.</summary>
        private void FlatButtonVpAdd_ButtonClick(object sender, EventArgs e)
        {
            Scene scene = this.ShadingForm.MarkupScene;
            // At SceneViewpoints.MaxViewpointCount the button does nothing.
            if (scene == null || scene.Viewpoints.Count >= SceneViewpoints.MaxViewpointCount)
            {
                return;
            }
            SceneViewpoint vp = new SceneViewpoint();
            // The new viewpoint takes the present CG state, and then gets an empty set of markup
            // items, so the markup of the viewpoint on screen is not copied.
            vp.SetCurrentCGStatus(this.ShadingForm);
            vp.MarkupItems = new MarkupItems();
            scene.Viewpoints.Add(vp, false);
            this.SetSceneViewpoints(scene.Viewpoints);
            // The new viewpoint is taken to be the last one, and its button is selected in the
            // bar.
            this.viewpointsBar.SelectedButtonIndex = scene.Viewpoints.Count - 1;
        }

        /// <summary>Deletes the chosen viewpoint; one always stays.</summary>
        private void FlatButtonVpDel_ButtonClick(object sender, EventArgs e)
        {
            Scene scene = this.ShadingForm.MarkupScene;
            // With fewer than two viewpoints nothing is deleted, so a scene always keeps one.
            if (scene == null || scene.Viewpoints.Count < 2)
            {
                return;
            }
            int index = scene.Viewpoints.CurrentIndex;
            // An item still being drawn is dropped before its viewpoint goes.
            this.ShadingForm.ShadingPanel.CancelMarkupItem();
            scene.Viewpoints.RemoveAt(index);
            this.SetSceneViewpoints(scene.Viewpoints);
            // The comments are set again so that their viewpoint numbers follow the shifted
            // viewpoints.
            this.SetSceneComments(this.GetSceneComments(), scene.Viewpoints);
            // Min keeps the selection in range: deleting index 3 of four leaves three, so index 2
            // is chosen; deleting index 1 keeps index 1, now the former second.
            this.viewpointsBar.SelectedButtonIndex = System.Math.Min(index, scene.Viewpoints.Count - 1);
        }

        /// <summary>Puts the viewpoints in the order given in the order dialog.</summary>
        private void FlatButtonVpOrder_ButtonClick(object sender, EventArgs e)
        {
            Scene scene = this.ShadingForm.MarkupScene;
            if (scene == null)
            {
                return;
            }
            using (SceneViewpointOrderDialog dialog = new SceneViewpointOrderDialog())
            {
                dialog.ViewpointCount = scene.Viewpoints.Count;
                // The dialog's size is kept under the given key between openings.
                if (Application.ModalDialog.Show(dialog, this, "SceneViewpointOrderDialog.Size") == DialogResult.OK)
                {
                    List<int> order = dialog.GetOrderList();
                    // Only when Sort accepts the order is it kept in viewpointIndexList and are
                    // the bar and comments rebuilt; otherwise nothing changes.
                    if (scene.Viewpoints.Sort(order))
                    {
                        this.viewpointIndexList = order;
                        this.SetSceneViewpoints(scene.Viewpoints);
                        this.SetSceneComments(this.GetSceneComments(), scene.Viewpoints);
                        // The selection follows the current viewpoint to its new place in the
                        // order.
                        this.viewpointsBar.SelectedButtonIndex = scene.Viewpoints.CurrentIndex;
                    }
                }
            }
        }

        private void FlatButtonBCF_ButtonClick(object sender, EventArgs e)
        {
            this.ExpandBCFGroup(!this.flatButtonBCF.Checked);
        }

        private void FlatButtonViewpoint_ButtonClick(object sender, EventArgs e)
        {
            this.ExpandViewpointGroup(!this.flatButtonViewpoint.Checked);
        }

        /// <summary>X, Y or height typed in: the view goes to the position, on the chosen floor.</summary>
        private void ComboBoxWithHeadlinePosition_Leave(object sender, EventArgs e)
        {
            if (this.NoEvent || this.ShadingForm == null || this.ShadingForm.ShadingDocument == null)
            {
                return;
            }
            // GetCurrentViewPoint fills the point and the floor name from the boxes; only the
            // point is used here.
            ValleLia.Math.PointF point = new ValleLia.Math.PointF();
            string floorName = "";
            this.GetCurrentViewPoint(ref point, ref floorName);
            ShadingView view = this.ShadingForm.ShadingPanel.View;
            // The view is set only when the point differs, so leaving a box without editing it
            // does not set the view again.
            if (view.Position != point)
            {
                view.Position = point;
                this.ShadingForm.ShadingPanel.View = view;
            }
        }

        private void ComboBoxWithHeadlineFloor_Leave(object sender, EventArgs e)
        {
            // Leaving or changing the floor box runs the position handler, so the floor choice
            // goes into the point.
            this.ComboBoxWithHeadlinePosition_Leave(sender, e);
        }

        private void ComboBoxWithHeadlineFloor_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ComboBoxWithHeadlinePosition_Leave(sender, e);
        }

        private void ComboBoxWithHeadlineDirection_Leave(object sender, EventArgs e)
        {
            // Direction and elevation change the view's angles through RotateViewPoint rather than
            // its position.
            if (!this.NoEvent && this.ShadingForm != null && this.ShadingForm.ShadingDocument != null)
            {
                this.RotateViewPoint();
            }
        }

        private void ComboBoxWithHeadlineElevation_Leave(object sender, EventArgs e)
        {
            if (!this.NoEvent && this.ShadingForm != null && this.ShadingForm.ShadingDocument != null)
            {
                this.RotateViewPoint();
            }
        }

        #endregion

        #region 360度画像

        private void FlatButtonImage360Load_ButtonClick(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // The filter is built by joining five language texts; FilterIndex counts from 1,
                // so 2 preselects the second filter.
                dialog.Filter = LanguageText.Shading.ShadingPanel_DirectX.Text02 + LanguageText.Shading.ShadingPanel_DirectX.Text03 + LanguageText.Shading.ShadingPanel_DirectX.Text04 + LanguageText.Shading.ShadingPanel_DirectX.Text05 + LanguageText.Shading.ShadingPanel_DirectX.Text06;
                dialog.FilterIndex = 2;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.LoadImage360(dialog.FileName);
                    // The angles in the boxes are applied right after loading, so a new image
                    // takes the present turn and slopes.
                    this.ApplyImage360();
                }
            }
        }

        private void FlatButtonImage360Delete_ButtonClick(object sender, EventArgs e)
        {
            // Deleting the image clears the celestial sphere and sets the viewpoint pitch back to
            // 0.
            this.SetCelestialSphereInfo(null);
            this.SetViewpointPitch(0);
            this.ShadingForm.ShadingPanel.InvalidateAndRedraw();
        }

        /// <summary>Reads the 360 image's turn and slopes from the boxes and shows the image so.</summary>
        private void ApplyImage360()
        {
            if (this.celestialSphereInfo == null || this.ShadingForm == null)
            {
                return;
            }
            this.celestialSphereInfo.Azimuth = ShadingView.GetReviseAngle(StringConvert.ToDouble(this.comboBoxWithHeadlineImage360Rotation.Text));
            this.celestialSphereInfo.SlopeFrontBack = ShadingView.GetReviseAngle(StringConvert.ToDouble(this.comboBoxWithHeadlineImage360DirectionY.Text));
            this.celestialSphereInfo.SlopeLeftRight = ShadingView.GetReviseAngle(StringConvert.ToDouble(this.comboBoxWithHeadlineImage360DirectionX.Text));
            // Setting the property on the panel is what makes it show the changed angles.
            this.ShadingForm.ShadingPanel.CelestialSphereInfo = this.celestialSphereInfo;
        }

        private void ComboBoxWithHeadlineImage360Rotation_Leave(object sender, EventArgs e)
        {
            if (!this.NoEvent) this.ApplyImage360();
        }

        private void ComboBoxWithHeadlineImage360DirectionX_Leave(object sender, EventArgs e)
        {
            if (!this.NoEvent) this.ApplyImage360();
        }

        private void ComboBoxWithHeadlineImage360DirectionY_Leave(object sender, EventArgs e)
        {
            if (!this.NoEvent) this.ApplyImage360();
        }

        /// <summary>Adds the step of the pitch box to a box's angle and applies the image.</summary>
        private void StepImage360(ValueBox box, double sign)
        {
            // Without a 360 image the turn and slope arrows do nothing.
            if (this.celestialSphereInfo == null)
            {
                return;
            }
            // The step comes from the angle pitch box; with rotation 350, a step of 15 and sign 1,
            // the box gets GetReviseAngle of 365 before the image is applied.
            double step = this.comboBoxWithHeadlineAnglePitch.ValueDouble;
            box.ValueDouble = ShadingView.GetReviseAngle(box.ValueDouble + sign * step);
            this.ApplyImage360();
        }

        private void FlatButtonRotateL_ButtonClick(object sender, EventArgs e)
        {
            // Left turns by a positive step and right by a negative one; the slope buttons pair
            // the same way.
            this.StepImage360(this.comboBoxWithHeadlineImage360Rotation, 1);
        }

        private void FlatButtonRotateR_ButtonClick(object sender, EventArgs e)
        {
            this.StepImage360(this.comboBoxWithHeadlineImage360Rotation, -1);
        }

        private void FlatButtonSlopeT_ButtonClick(object sender, EventArgs e)
        {
            this.StepImage360(this.comboBoxWithHeadlineImage360DirectionY, 1);
        }

        private void FlatButtonSlopeB_ButtonClick(object sender, EventArgs e)
        {
            this.StepImage360(this.comboBoxWithHeadlineImage360DirectionY, -1);
        }

        private void FlatButtonSlopeL_ButtonClick(object sender, EventArgs e)
        {
            this.StepImage360(this.comboBoxWithHeadlineImage360DirectionX, 1);
        }

        private void FlatButtonSlopeR_ButtonClick(object sender, EventArgs e)
        {
            this.StepImage360(this.comboBoxWithHeadlineImage360DirectionX, -1);
        }

        /// <summary>
        /// Moves the eye by the pitch step along an axis of the 360 image (x: right, y: front,
        /// z: up).
        /// </summary>
        private void MoveImage360ViewPoint(double x, double y, double z)
        {
            if (this.celestialSphereInfo == null || this.ShadingForm == null)
            {
                return;
            }
            ValleLia.Math.Point xVec = new ValleLia.Math.Point();
            ValleLia.Math.Point yVec = new ValleLia.Math.Point();
            ValleLia.Math.Point zVec = new ValleLia.Math.Point();
            // GetImage360Vector gives the image's right, front and up axes as vectors.
            this.GetImage360Vector(ref xVec, ref yVec, ref zVec);
            double step = this.comboBoxWithHeadlinePitch.ValueDouble;
            ShadingView view = this.ShadingForm.ShadingPanel.View;
            // The step comes from the pitch box, not the angle pitch box; for (0, 1, 0) and a step
            // of 500 the eye moves 500 along yVec.
            ValleLia.Math.Point move = xVec * (x * step) + yVec * (y * step) + zVec * (z * step);
            // Each component is added in double and cast back to float.
            view.Position = new ValleLia.Math.PointF((float)(view.Position.X + move.X), (float)(view.Position.Y + move.Y), (float)(view.Position.Z + move.Z));
            this.ShadingForm.ShadingPanel.View = view;
            // The position boxes are refreshed to show the moved eye.
            this.SetViewPointInfo(view);
        }

        private void ButtonAxisT_ButtonClick(object sender, EventArgs e)
        {
            this.MoveImage360ViewPoint(0, 1, 0);
        }

        private void ButtonAxisB_ButtonClick(object sender, EventArgs e)
        {
            this.MoveImage360ViewPoint(0, -1, 0);
        }

        private void ButtonAxisL_ButtonClick(object sender, EventArgs e)
        {
            this.MoveImage360ViewPoint(-1, 0, 0);
        }

        private void ButtonAxisR_ButtonClick(object sender, EventArgs e)
        {
            this.MoveImage360ViewPoint(1, 0, 0);
        }

        private void FlatButtonUp_ButtonClick(object sender, EventArgs e)
        {
            this.MoveImage360ViewPoint(0, 0, 1);
        }

        private void FlatButtonDn_ButtonClick(object sender, EventArgs e)
        {
            this.MoveImage360ViewPoint(0, 0, -1);
        }

        #endregion

        #region コメント

        private void dataGridViewComments_SelectionChanged(object sender, EventArgs e)
        {
            this.UpdateCommentPreview();
        }

        private void dataGridViewComments_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double click on the header row, index -1, is ignored.
            if (e.RowIndex >= 0)
            {
                this.EditComment();
            }
        }

        /// <summary>The date column sorts by the comments' dates, not by the shown text.</summary>
        private void dataGridViewComments_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            // Column2 shows the date as text, so it is sorted by the comments' Date values; rows
            // whose Tag is not a SceneComment fall back to the grid's own compare.
            if (e.Column == this.Column2)
            {
                SceneComment c1 = this.dataGridViewComments.Rows[e.RowIndex1].Tag as SceneComment;
                SceneComment c2 = this.dataGridViewComments.Rows[e.RowIndex2].Tag as SceneComment;
                if (c1 != null && c2 != null)
                {
                    e.SortResult = DateTime.Compare(c1.Date, c2.Date);
                    e.Handled = true;
                }
            }
        }

        /// <summary>Adds a comment written in the edit dialog.</summary>
        private void flatButtonCommentAdd_ButtonClick(object sender, EventArgs e)
        {
            // The authors in the author box are offered to the edit dialog.
            var authors = new System.Collections.Specialized.StringCollection();
            foreach (object item in this.comboBoxWithHeadlineAuthor.Items)
            {
                authors.Add((string)item);
            }
            SceneComment comment = new SceneComment();
            // A new comment starts with the present time and the panel's Author.
            comment.Date = DateTime.Now;
            comment.Author = this.Author;
            using (SceneCommentEditDialog dialog = new SceneCommentEditDialog(true, authors, this.viewpointsBar.ButtonCount))
            {
                // The dialog can ask for a new picture of the view through this event.
                dialog.UpdateThumnailButtonClick += new EventHandler(this.UpdateThumnailButtonClick);
                dialog.SetSceneComment(comment);
                // The dialog shows viewpoints counted from 1; 0 means the comment belongs to no
                // viewpoint, which is why only values above 0 are linked to index vp - 1.
                dialog.ViewpointIndexValue = this.viewpointsBar.SelectedButtonIndex + 1;
                if (Application.ModalDialog.Show(dialog, this, "SceneCommentEditDialog.Size") != DialogResult.OK)
                {
                    return;
                }
                this.UpdateCommentThumnail = dialog.UpdateCommentThumnail;
                comment = dialog.GetSceneComment();
                int vp = dialog.ViewpointIndexValue;
                if (vp > 0 && this.ShadingForm.MarkupScene != null)
                {
                    this.ShadingForm.MarkupScene.Viewpoints.SetCommentGuid(vp - 1, comment.Guid);
                }
                string date = comment.Date.ToString(Scene.GetDisplayDateFormat());
                // The third column shows the viewpoint number, or is blank when there is none; the
                // Tag keeps the comment for sorting, editing and deleting.
                int i = this.dataGridViewComments.Rows.Add(new object[] { comment.Comment, date, vp > 0 ? (object)vp : "" });
                this.dataGridViewComments.Rows[i].Tag = comment;
                this.SortDataGridViewComments();
                this.dataGridViewComments.ClearSelection();
                this.dataGridViewComments.Rows[i].Selected = true;
                this.UpdateCommentPreview();
            }
        }

        private void flatButtonCommentEdit_ButtonClick(object sender, EventArgs e)
        {
            this.EditComment();
        }

        /// <summary>Deletes the selected comments and their links to the viewpoints.</summary>
        private void flatButtonCommentDelete_ButtonClick(object sender, EventArgs e)
        {
            // The selected rows are copied to a list first, since removing rows would change
            // SelectedRows while it is being enumerated.
            var rows = new List<DataGridViewRow>();
            foreach (DataGridViewRow row in this.dataGridViewComments.SelectedRows)
            {
                rows.Add(row);
            }
            foreach (DataGridViewRow row in rows)
            {
                SceneComment comment = row.Tag as SceneComment;
                Scene scene = this.ShadingForm.MarkupScene;
                if (comment != null && scene != null)
                {
                    // A viewpoint link is removed only when some viewpoint holds the comment's
                    // Guid.
                    int vp = scene.Viewpoints.GetViewpointIndex(comment.Guid);
                    if (vp >= 0)
                    {
                        scene.Viewpoints.RemoveCommentGuid(vp, comment.Guid);
                    }
                }
                this.dataGridViewComments.Rows.Remove(row);
            }
            this.UpdateCommentPreview();
        }

        /// <summary>The comment's picture, enlarged.</summary>
        private void flatButtonZoom_ButtonClick(object sender, EventArgs e)
        {
            if (this.dataGridViewComments.SelectedRows.Count == 0)
            {
                return;
            }
            // Only the first selected row is zoomed, and only when its comment has a picture.
            SceneComment comment = this.dataGridViewComments.SelectedRows[0].Tag as SceneComment;
            if (comment != null && comment.Thumbnail != null)
            {
                using (SceneCommentZoomDialog dialog = new SceneCommentZoomDialog(comment.Thumbnail))
                {
                    Application.ModalDialog.Show(dialog, this, "SceneCommentZoomDialog.Size");
                }
            }
        }

        /// <summary>The edit dialog asks for a new picture of the comment: the view as it is now.</summary>
        private void UpdateThumnailButtonClick(object sender, EventArgs e)
        {
            SceneCommentEditDialog dialog = sender as SceneCommentEditDialog;
            if (dialog != null && this.ShadingForm != null)
            {
                // The picture is taken of the view as it is now, at SceneComment.ThumbnailSize.
                dialog.SetThumbnail(this.ShadingForm.ShadingPanel.GetThumbnail(SceneComment.ThumbnailSize));
            }
        }

        #endregion

        #region 対象要素

        /// <summary>Entities picked in the view become the comment's targets.</summary>
        private void flatButtonEntityAdd_ButtonClick(object sender, EventArgs e)
        {
            if (this.ShadingForm == null || this.ShadingForm.MarkupScene == null)
            {
                return;
            }
            // The present markup mode is kept in markupModeBak, and the tabs and viewpoint change
            // are disabled while entities are picked.
            this.markupModeBak = this.ShadingForm.ShadingPanel.MarkupMode;
            this.tabControl.Enabled = false;
            this.EnabledViewPointChange = false;
            this.ShadingForm.ChangeMarkupMode(MarkupMode.SelectEntities, true);
        }

        /// <summary>Deletes the checked targets.</summary>
        private void flatButtonEntityDelete_ButtonClick(object sender, EventArgs e)
        {
            List<int> rows = this.GetCheckedTargets();
            // Rows are removed from the highest index down so the lower indices stay valid: with
            // rows 1 and 3 checked, row 3 goes first and row 1 keeps its index.
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                int index = rows[i];
                // Cells 3 and 4 hold the external and entity IDs, which are removed from
                // targetEntityIDs as a pair.
                uint externalID = (uint)this.dataGridViewTargetEntity.Rows[index].Cells[3].Value;
                uint entityID = (uint)this.dataGridViewTargetEntity.Rows[index].Cells[4].Value;
                this.targetEntityIDs.Remove(externalID, entityID);
                this.dataGridViewTargetEntity.Rows.RemoveAt(index);
            }
            // The delete button stays enabled only while some rows remain checked.
            this.flatButtonEntityDelete.Enabled = this.GetCheckedTargets().Count > 0;
            this.UpdateSceneCommentTargetsSelection();
        }

        private void SetAllTargetsChecked(bool check)
        {
            // The flag stops CellValueChanged from updating the selection for every row; one
            // update is made after the loop.
            this.offSelectModeOnCheckChanged = false;
            foreach (DataGridViewRow row in this.dataGridViewTargetEntity.Rows)
            {
                row.Cells[0].Value = check;
            }
            this.offSelectModeOnCheckChanged = true;
            // After checking all, delete is enabled only when the grid has rows; after unchecking
            // all, it is disabled.
            this.flatButtonEntityDelete.Enabled = check && this.dataGridViewTargetEntity.Rows.Count > 0;
            this.UpdateSceneCommentTargetsSelection();
        }

        private void flatButtonTgtCheckAll_ButtonClick(object sender, EventArgs e)
        {
            this.SetAllTargetsChecked(true);
        }

        private void flatButtonTgtUncheckAll_ButtonClick(object sender, EventArgs e)
        {
            this.SetAllTargetsChecked(false);
        }

        /// <summary>A click on the check column toggles the check at once.</summary>
        private void dataGridViewTargetEntity_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == 0)
            {
                // Committing the edit makes the check box value change now, so CellValueChanged
                // fires at once instead of when the cell is left.
                this.dataGridViewTargetEntity.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void dataGridViewTargetEntity_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == 0)
            {
                DataGridViewCell cell = this.dataGridViewTargetEntity.Rows[e.RowIndex].Cells[0];
                // A null or non-bool value counts as false, so the first toggle checks the cell.
                cell.Value = !(cell.Value is bool && (bool)cell.Value);
            }
        }

        /// <summary>A changed check shows the checked targets in the view.</summary>
        private void dataGridViewTargetEntity_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != 0)
            {
                return;
            }
            this.flatButtonEntityDelete.Enabled = this.GetCheckedTargets().Count > 0;
            if (this.offSelectModeOnCheckChanged)
            {
                this.UpdateSceneCommentTargetsSelection();
            }
        }

        #endregion
    }
}
