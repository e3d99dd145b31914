/*
 * Fills and reads back the viewpoint, celestial sphere image, scene comment and comment target
 * controls of the markup panel, and lays out its collapsible groups. Viewpoint fields come from a
 * ShadingView and go back as a point whose height is taken relative to a floor. Sphere image data
 * lives in the celestialSphereInfo field, and the same object is also handed to
 * ShadingForm.ShadingPanel. Checked rows of the target grid are turned into SceneCommentTarget
 * lists for the shading panel. Methods that fill fields from code set NoEvent first and clear it
 * in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Shading
{
    public partial class ShadingMarkupPanel : System.Windows.Forms.UserControl, IHelpTopic, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Records a target once per (externalID, entityID) pair in both targetEntityIDs and the
        /// target grid. A pair that is already present leaves the list, the grid and the current
        /// cell unchanged, so repeated calls are harmless.
        /// </summary>
        public void AddTargetEntity(uint externalID, uint entityID, SceneCommentTargetData data)
        {
            // The duplicate check compares both IDs together, so the same entity ID under a
            // different external ID counts as a new target.
            if (!targetEntityIDs.Contains(externalID, entityID))
            {
                targetEntityIDs.Add(new SceneCommentTarget(externalID, entityID));
                // Column order is fixed: 0 is the check box (starts unchecked), 3 and 4 hold the
                // uint IDs that UpdateSceneCommentTargetsSelection reads back by position, and 5
                // holds the Guid.
                int rowIndex = dataGridViewTargetEntity.Rows.Add(new object[] { false, data.EntityName, data.Name, externalID, entityID, data.Guid });
                // Only the row that made an empty grid non-empty gets the current cell, placed on
                // the entity name column rather than on the check box.
                if (dataGridViewTargetEntity.Rows.Count == 1 && rowIndex == 0)
                {
                    dataGridViewTargetEntity.CurrentCell = dataGridViewTargetEntity.Rows[0].Cells[1];
                }
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Hands back the result of targetEntityIDs.Clone() instead of the field itself.
        /// </summary>
        public SceneCommentTargets GetSceneCommentTargets()
        {
            SceneCommentTargets result = targetEntityIDs.Clone();
            GC.KeepAlive(this);
            return result;
        }


        /// <summary>
        /// Collects the grid indexes of rows whose check box is ticked, in row order; the list is
        /// empty when no row is ticked or the grid has no rows.
        /// </summary>
        public List<int> GetCheckedTargets()
        {
            List<int> rowIndexes = new List<int>();
            IEnumerator enumerator = ((IEnumerable)dataGridViewTargetEntity.Rows).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    System.Windows.Forms.DataGridViewRow dataGridViewRow = (System.Windows.Forms.DataGridViewRow)enumerator.Current;
                    // Unboxes column 0 straight to bool, so every row must hold a real bool there;
                    // AddTargetEntity always stores false.
                    if ((bool)dataGridViewRow.Cells[0].Value)
                    {
                        rowIndexes.Add(dataGridViewRow.Index);
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            GC.KeepAlive(this);
            return rowIndexes;
        }


        /// <summary>
        /// Leaves target-selection mode: the tab control and viewpoint changes are enabled again,
        /// and the markup mode saved in markupModeBak is put back. Only then are the ticked targets
        /// sent to the shading panel, so the restored mode is already active when they are added.
        /// </summary>
        public void ExitSelectTarget()
        {
            tabControl.Enabled = true;
            EnabledViewPointChange = true;
            ShadingForm.ChangeMarkupMode(markupModeBak, false);
            UpdateSceneCommentTargetsSelection();
        }


        /// <summary>
        /// Shows a view's position and orientation in the input boxes. X and Y are rounded to two
        /// decimals. The absolute Z is split into a floor name and a height within that floor,
        /// which GetCurrentViewPoint later adds back together. The floor list is cleared on every
        /// call. Without a loaded document or with zero floors it stays empty, and the height box
        /// keeps its old value.
        /// </summary>
        public void SetViewPointInfo(ShadingView view)
        {
            // Checked arithmetic here throws on integer overflow instead of wrapping.
            checked
            {
                // NoEvent stays true while every box is written and is cleared in finally even if
                // a call throws.
                NoEvent = true;
                try
                {
                    ShadingViewPoint viewPoint = view.GetViewPoint();
                    comboBoxWithHeadlineX.ValueDouble = Calc.Round(viewPoint.Position.X, 2);
                    comboBoxWithHeadlineY.ValueDouble = Calc.Round(viewPoint.Position.Y, 2);
                    comboBoxWithHeadlineFloor.Items.Clear();
                    if (ShadingForm.ShadingPanel != null && ShadingForm.ShadingPanel.ShadingDocument != null && ShadingForm.ShadingPanel.ShadingDocument.Document != null)
                    {
                        FloorHeightSetting floorHeightSetting = ShadingForm.ShadingPanel.ShadingDocument.Document.FloorHeightSetting;
                        if (floorHeightSetting != null && floorHeightSetting.FloorCount > 0)
                        {
                            comboBoxWithHeadlineFloor.Items.AddRange(floorHeightSetting.GetNamesArray());
                            string floorName = "";
                            double reviseHeight = 0.0;
                            // floorName and reviseHeight start as "" and 0.0 and are filled by
                            // reference from the absolute Z.
                            floorHeightSetting.GetReviceHeight(viewPoint.Position.Z, ref floorName, ref reviseHeight);
                            comboBoxWithHeadlineFloor.Text = floorName;
                            comboBoxWithHeadlineHeight.ValueDouble = Calc.Round(reviseHeight, 2);
                        }
                    }
                    // Direction and elevation use two different normalizers, the same pair
                    // RotateViewPoint uses when it writes the boxes back into the view.
                    comboBoxWithHeadlineDirection.ValueDouble = ShadingView.GetReviseAngle(view.Direction);
                    comboBoxWithHeadlineElevation.ValueDouble = ShadingView.GetReviseHalf180Angle(view.Elevation);
                }
                finally
                {
                    NoEvent = false;
                }
            }
        }


        /// <summary>
        /// The pitch box only takes a value while a sphere image is loaded. Otherwise it is
        /// disabled and blanked, and the pitch argument is ignored.
        /// </summary>
        public void SetViewpointPitch(double pitch)
        {
            if (celestialSphereInfo != null && celestialSphereInfo.CelestialSphereImage != null)
            {
                comboBoxWithHeadlinePitch.Enabled = true;
                comboBoxWithHeadlinePitch.ValueDouble = pitch;
            }
            else
            {
                comboBoxWithHeadlinePitch.Enabled = false;
                comboBoxWithHeadlinePitch.Text = "";
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Turns the 360 image controls on and fills them from info, or turns them off and blanks
        /// them when info or its image is null. In both cases info, null included, is stored in the
        /// field and passed to ShadingForm.ShadingPanel, so the panel and the shading panel point
        /// at the same object afterwards.
        /// </summary>
        public void SetCelestialSphereInfo(CelestialSphereInfo info)
        {
            NoEvent = true;
            try
            {
                if (info != null && info.CelestialSphereImage != null)
                {
                    pictureBoxImage360.Enabled = true;
                    pictureBoxImage360.Image = info.CelestialSphereImage;
                    label13.Enabled = true;
                    label14.Enabled = true;
                    label15.Enabled = true;
                    comboBoxWithHeadlineImage360Rotation.Enabled = true;
                    comboBoxWithHeadlineImage360DirectionY.Enabled = true;
                    comboBoxWithHeadlineImage360DirectionX.Enabled = true;
                    // The three angles are normalized with GetReviseAngle before display. The
                    // rotate pitch is only rounded to three decimals.
                    comboBoxWithHeadlineImage360Rotation.ValueDouble = ShadingView.GetReviseAngle(info.Azimuth);
                    comboBoxWithHeadlineImage360DirectionY.ValueDouble = ShadingView.GetReviseAngle(info.SlopeFrontBack);
                    comboBoxWithHeadlineImage360DirectionX.ValueDouble = ShadingView.GetReviseAngle(info.SlopeLeftRight);
                    comboBoxWithHeadlineAnglePitch.ValueDouble = Calc.Round(info.RotatePitch, 3);
                    flatButtonImage360Delete.Enabled = true;
                    groupBoxImage360Control.Enabled = true;
                    viewButtonImage360.Enabled = true;
                }
                else
                {
                    pictureBoxImage360.Enabled = false;
                    pictureBoxImage360.Image = null;
                    label13.Enabled = false;
                    label14.Enabled = false;
                    label15.Enabled = false;
                    comboBoxWithHeadlineImage360Rotation.Enabled = false;
                    comboBoxWithHeadlineImage360Rotation.Text = "";
                    comboBoxWithHeadlineImage360DirectionY.Enabled = false;
                    comboBoxWithHeadlineImage360DirectionY.Text = "";
                    comboBoxWithHeadlineImage360DirectionX.Enabled = false;
                    comboBoxWithHeadlineImage360DirectionX.Text = "";
                    comboBoxWithHeadlineAnglePitch.Text = "";
                    flatButtonImage360Delete.Enabled = false;
                    groupBoxImage360Control.Enabled = false;
                    viewButtonImage360.Enabled = false;
                }
                celestialSphereInfo = info;
                // ShadingForm.ShadingPanel is dereferenced without a null test, so it must exist
                // whenever this is called.
                ShadingForm.ShadingPanel.CelestialSphereInfo = info;
            }
            finally
            {
                NoEvent = false;
            }
        }


        /// <summary>
        /// Syncs the viewpoint bar with a viewpoint list. Adding is allowed below nine viewpoints
        /// and deleting only while at least two exist, so the last one cannot be removed from here.
        /// viewpointIndexList is rebuilt as 0 to Count-1: with Count 3 it becomes [0, 1, 2], and
        /// with Count 0, lastIndex is -1 and the list stays empty.
        /// </summary>
        public void SetSceneViewpoints(SceneViewpoints sceneViewpoints)
        {
            viewpointsBar.ButtonCount = sceneViewpoints.Count;
            viewpointsBar.ScrollSelectButtonVisible(sceneViewpoints.CurrentIndex);
            flatButtonVpAdd.Enabled = sceneViewpoints.Count < 9;
            flatButtonVpDel.Enabled = sceneViewpoints.Count >= 2;
            viewpointIndexList = new List<int>();
            int lastIndex = checked(sceneViewpoints.Count - 1);
            checked
            {
                for (int i = 0; i <= lastIndex; i++)
                {
                    viewpointIndexList.Add(i);
                }
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// Builds the viewpoint from the X, Y and height boxes, each rounded to two decimals before
        /// the float conversion. With floors defined, the height box is read as relative to the
        /// chosen floor. For example, height 5 on a floor whose level is 3 gives absolute 8. That
        /// value is passed to GetReviceHeight, which can report a different floor and relative
        /// height. That floor is returned through floorName and shown in the floor box. Without
        /// floors, point keeps the raw height and floorName is untouched.
        /// </summary>
        public void GetCurrentViewPoint(ref ValleLia.Math.PointF point, ref string floorName)
        {
            // NoEvent covers the write to the floor box further down.
            NoEvent = true;
            try
            {
                double value = StringConvert.ToDouble(comboBoxWithHeadlineX.Text);
                value = Calc.Round(value, 2);
                double value2 = StringConvert.ToDouble(comboBoxWithHeadlineY.Text);
                value2 = Calc.Round(value2, 2);
                double height = StringConvert.ToDouble(comboBoxWithHeadlineHeight.Text);
                height = Calc.Round(height, 2);
                float x = (float)value;
                float y = (float)value2;
                ValleLia.Math.PointF point2 = new ValleLia.Math.PointF(x, y, (float)height);
                point = point2;
                // Unlike SetViewPointInfo, this chain is not null-checked, so a loaded document is
                // required.
                FloorHeightSetting floorHeightSetting = ShadingForm.ShadingPanel.ShadingDocument.Document.FloorHeightSetting;
                if (floorHeightSetting != null && floorHeightSetting.FloorCount > 0)
                {
                    double level = 0.0;
                    // level starts at 0.0 and is filled by reference from the floor name typed or
                    // chosen in the floor box.
                    floorHeightSetting.GetFloorLevel(comboBoxWithHeadlineFloor.Text, ref level);
                    // height is absolute here but is not used again after this block; point carries
                    // the result.
                    height += level;
                    double reviseHeight = 0.0;
                    floorHeightSetting.GetReviceHeight(height, ref floorName, ref reviseHeight);
                    height = reviseHeight;
                    // The relative height from GetReviceHeight replaces the earlier point; X and Y
                    // are kept.
                    ValleLia.Math.PointF point3 = new ValleLia.Math.PointF(x, y, (float)reviseHeight);
                    point = point3;
                    comboBoxWithHeadlineFloor.Text = floorName;
                }
            }
            finally
            {
                NoEvent = false;
            }
        }


        /// <summary>
        /// Copies the angle pitch box into RotatePitch before returning, so the caller gets the
        /// edited value on the same object held by the field. Returns null when no sphere info
        /// exists, and the box is then not read.
        /// </summary>
        public CelestialSphereInfo GetCelestialSphereInfo()
        {
            if (celestialSphereInfo != null)
            {
                celestialSphereInfo.RotatePitch = comboBoxWithHeadlineAnglePitch.ValueDouble;
            }
            GC.KeepAlive(this);
            return celestialSphereInfo;
        }


        /// <summary>
        /// The viewpoint pitch is rounded to two decimals, while the angle pitch on the sphere info
        /// keeps three.
        /// </summary>
        public double GetViewpointPitch()
        {
            double result = Calc.Round(comboBoxWithHeadlinePitch.ValueDouble, 2);
            GC.KeepAlive(this);
            return result;
        }


        /// <summary>
        /// Sets the selected button index to -1, a value that matches no button index in the bar.
        /// </summary>
        public void FlushCurrentViewpoint()
        {
            viewpointsBar.SelectedButtonIndex = -1;
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Makes panelOuter scroll far enough to show subPanel's largest child. The loop keeps the
        /// larger of subPanel's size and each child's size, per dimension. Child locations are not
        /// included. panel1 is then resized by that amount plus its current margin around subPanel.
        /// Example: subPanel is 200x300, a child is 250x100 and panel1 is 210 wide. The size
        /// becomes 250x300, the margin is 10, and panel1 becomes 260 wide.
        /// </summary>
        public void UpdateAutoScrollMinSize()
        {
            System.Drawing.Size size = subPanel.Size;
            IEnumerator enumerator = subPanel.Controls.GetEnumerator();
            try
            {
                checked
                {
                    while (enumerator.MoveNext())
                    {
                        System.Windows.Forms.Control control = (System.Windows.Forms.Control)enumerator.Current;
                        size.Width = System.Math.Max(size.Width, control.Size.Width);
                        size.Height = System.Math.Max(size.Height, control.Size.Height);
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            checked
            {
                // subPanel has not been resized, so this margin is panel1's current extra width
                // around it.
                int extraWidth = panel1.Width - subPanel.Size.Width;
                int width = size.Width + extraWidth;
                panel1.Width = width;
                int extraHeight = panel1.Height - subPanel.Size.Height;
                int height = size.Height + extraHeight;
                panel1.Height = height;
                // The original anchor is saved so it can be restored after Bottom and Right are
                // cleared for the read of panel1.Size.
                System.Windows.Forms.AnchorStyles anchor = panel1.Anchor;
                System.Windows.Forms.AnchorStyles anchorStyles = panel1.Anchor;
                anchorStyles &= ~(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
                panel1.Anchor = anchorStyles;
                System.Drawing.Size size2 = panel1.Size;
                panelOuter.AutoScrollMinSize = size2;
                panel1.Anchor = anchor;
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// Returns the current ViewPointChange and counts one more pending backup. Each call is
        /// meant to be paired with RestoreViewPointChange(result), and nested pairs just raise and
        /// lower the counter.
        /// </summary>
        public bool BackupViewPointChange()
        {
            checked
            {
                countTempViewPointChange++;
                return ViewPointChange;
            }
        }


        /// <summary>
        /// Puts the saved flag back and lowers the pending count, which never drops below zero even
        /// if there are more restores than backups.
        /// </summary>
        public void RestoreViewPointChange(bool backup)
        {
            ViewPointChange = backup;
            checked
            {
                int pendingCount = countTempViewPointChange;
                if (pendingCount > 0)
                {
                    countTempViewPointChange = pendingCount - 1;
                }
            }
        }


        /// <summary>
        /// Opens or closes the BCF group by moving the controls below it by bcfGroupHeight minus
        /// the toggle button's height. For example, 120 minus 24 gives 96 pixels. Nothing tracks
        /// the current state, so expand and collapse must alternate. Two expands in a row would
        /// push groupBoxViewPoint and tabControl down twice.
        /// </summary>
        private void ExpandBCFGroup(bool expand)
        {
            checked
            {
                int heightChange = bcfGroupHeight - flatButtonBCF.Height;
                if (expand)
                {
                    // Expanding moves the viewpoint group and the tab control down, and shrinks
                    // the tab control so its bottom edge stays in place.
                    groupBoxViewPoint.Top += heightChange;
                    tabControl.Top += heightChange;
                    tabControl.Height -= heightChange;
                    groupBox2.Height += heightChange;
                    IEnumerator enumerator = groupBox2.Controls.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            System.Windows.Forms.Control control = (System.Windows.Forms.Control)enumerator.Current;
                            // The toggle button itself stays visible in both states so the group
                            // can be reopened.
                            if (control != flatButtonBCF)
                            {
                                control.Visible = true;
                            }
                        }
                    }
                    finally
                    {
                        IDisposable disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                    flatButtonBCF.ButtonImageKey = "CollapsePanel";
                    flatButtonBCF.Checked = true;
                }
                else
                {
                    IEnumerator enumerator2 = groupBox2.Controls.GetEnumerator();
                    try
                    {
                        while (enumerator2.MoveNext())
                        {
                            System.Windows.Forms.Control control2 = (System.Windows.Forms.Control)enumerator2.Current;
                            if (control2 != flatButtonBCF)
                            {
                                control2.Visible = false;
                            }
                        }
                    }
                    finally
                    {
                        IDisposable disposable2 = enumerator2 as IDisposable;
                        if (disposable2 != null)
                        {
                            disposable2.Dispose();
                        }
                    }
                    // Collapse undoes the same offsets as expand, hiding the children first and
                    // then shrinking the group.
                    groupBox2.Height -= heightChange;
                    groupBoxViewPoint.Top -= heightChange;
                    tabControl.Top -= heightChange;
                    tabControl.Height += heightChange;
                    flatButtonBCF.ButtonImageKey = "ExpandPanel";
                    flatButtonBCF.Checked = false;
                }
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// Opens or closes the viewpoint group by a height built from the current control
        /// positions. Example: group height 200, toggle height 24, bar height 30, bar top 30 and
        /// change-button top 70 give spareHeight 46. A bar bottom of 60 then gives barBottom 106,
        /// and a toggle bottom of 24 gives heightChange 130. Because it is recomputed on each call,
        /// those controls must not move between an expand and its matching collapse.
        /// </summary>
        private void ExpandViewpointGroup(bool expand)
        {
            checked
            {
                int spareHeight = viewpointGroupHeight - flatButtonViewpoint.Height - viewpointsBar.Height - viewpointsBar.Top - flatButtonChangeViewpoint.Top;
                int barBottom = viewpointsBar.Bottom + spareHeight;
                int heightChange = flatButtonViewpoint.Bottom + barBottom;
                if (expand)
                {
                    tabControl.Top += heightChange;
                    tabControl.Height -= heightChange;
                    groupBoxViewPoint.Height += heightChange;
                    IEnumerator enumerator = groupBoxViewPoint.Controls.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            System.Windows.Forms.Control control = (System.Windows.Forms.Control)enumerator.Current;
                            // The toggle, the viewpoint bar and the order button stay visible
                            // whether the group is open or closed.
                            if (control != flatButtonViewpoint && control != viewpointsBar && control != flatButtonVpOrder)
                            {
                                // When the change-viewpoint button is checked, undo is shown and
                                // add/delete are hidden. When it is unchecked, the reverse
                                // applies.
                                bool @checked = flatButtonChangeViewpoint.Checked;
                                if (control == flatButtonUndoViewpoint)
                                {
                                    control.Visible = @checked;
                                }
                                else if (control == flatButtonVpAdd || control == flatButtonVpDel)
                                {
                                    control.Visible = !@checked;
                                }
                                else
                                {
                                    control.Visible = true;
                                }
                            }
                        }
                    }
                    finally
                    {
                        IDisposable disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                    flatButtonViewpoint.ButtonImageKey = "CollapsePanel";
                    flatButtonViewpoint.Checked = true;
                }
                else
                {
                    IEnumerator enumerator2 = groupBoxViewPoint.Controls.GetEnumerator();
                    try
                    {
                        while (enumerator2.MoveNext())
                        {
                            System.Windows.Forms.Control control2 = (System.Windows.Forms.Control)enumerator2.Current;
                            if (control2 != flatButtonViewpoint && control2 != viewpointsBar && control2 != flatButtonVpOrder)
                            {
                                control2.Visible = false;
                            }
                        }
                    }
                    finally
                    {
                        IDisposable disposable2 = enumerator2 as IDisposable;
                        if (disposable2 != null)
                        {
                            disposable2.Dispose();
                        }
                    }
                    groupBoxViewPoint.Height -= heightChange;
                    tabControl.Top -= heightChange;
                    tabControl.Height += heightChange;
                    flatButtonViewpoint.ButtonImageKey = "ExpandPanel";
                    flatButtonViewpoint.Checked = false;
                }
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// Shows the SceneComment stored in the Tag of the first selected comment row. Edit and
        /// delete are enabled only when there is such a comment, and zoom only when that comment
        /// also has a thumbnail. With no selection or a null Tag, every field is blanked and all
        /// three buttons are disabled.
        /// </summary>
        private void UpdateCommentPreview()
        {
            SceneComment sceneComment = null;
            if (dataGridViewComments.SelectedRows.Count > 0)
            {
                sceneComment = (SceneComment)dataGridViewComments.SelectedRows[0].Tag;
            }
            if (sceneComment != null)
            {
                richTextBoxComment.Text = sceneComment.Comment;
                // The date uses the same display format as column 1 of the comment grid, which
                // EditComment writes.
                labelCommentDate.Text = sceneComment.Date.ToString(Scene.GetDisplayDateFormat());
                labelCommentAuthor.Text = sceneComment.Author;
                labelCommentGUID.Text = sceneComment.Guid;
                if (sceneComment.Thumbnail != null)
                {
                    pictureBoxCommentThumbnail.Image = (Image)sceneComment.Thumbnail;
                    flatButtonZoom.Enabled = true;
                }
                else
                {
                    pictureBoxCommentThumbnail.Image = null;
                    flatButtonZoom.Enabled = false;
                }
                flatButtonCommentEdit.Enabled = true;
                flatButtonCommentDelete.Enabled = true;
            }
            else
            {
                richTextBoxComment.Text = "";
                labelCommentDate.Text = "";
                labelCommentAuthor.Text = "";
                labelCommentGUID.Text = "";
                pictureBoxCommentThumbnail.Image = null;
                flatButtonCommentEdit.Enabled = false;
                flatButtonCommentDelete.Enabled = false;
                flatButtonZoom.Enabled = false;
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Replaces the shading panel's comment targets with the ticked rows of the target grid.
        /// The panel is always cleared first. AddSceneCommentTargets is called only when at least
        /// one row is ticked, so ticking nothing leaves the panel with no targets.
        /// </summary>
        private void UpdateSceneCommentTargetsSelection()
        {
            ShadingForm.ShadingPanel.ClearSceneCommentTargets();
            SceneCommentTargets sceneCommentTargets = new SceneCommentTargets();
            IEnumerator enumerator = ((IEnumerable)dataGridViewTargetEntity.Rows).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    System.Windows.Forms.DataGridViewRow dataGridViewRow = (System.Windows.Forms.DataGridViewRow)enumerator.Current;
                    if ((bool)dataGridViewRow.Cells[0].Value)
                    {
                        // The uint casts unbox the values AddTargetEntity stored in columns 3 and
                        // 4, and they require those exact uint values.
                        uint externalID = (uint)dataGridViewRow.Cells[3].Value;
                        uint entityID = (uint)dataGridViewRow.Cells[4].Value;
                        sceneCommentTargets.Add(new SceneCommentTarget(externalID, entityID));
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            if (sceneCommentTargets.Count > 0)
            {
                ShadingForm.ShadingPanel.AddSceneCommentTargets(sceneCommentTargets, true, true);
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// In add mode only, moves the current author to the top of the author drop-down as a
        /// most-recently-used list of at most 20 names. Example: [A, B, C] with author B becomes
        /// [B, A, C]. An empty author leaves the list untouched.
        /// </summary>
        private void AddDropDownAuthor()
        {
            if (IsAddMode)
            {
                string author = Author;
                if (!string.IsNullOrEmpty(author))
                {
                    if (comboBoxWithHeadlineAuthor.Items.Contains(author))
                    {
                        comboBoxWithHeadlineAuthor.Items.Remove(author);
                    }
                    if (comboBoxWithHeadlineAuthor.Items.Count == 0)
                    {
                        comboBoxWithHeadlineAuthor.Items.Add(author);
                    }
                    else
                    {
                        comboBoxWithHeadlineAuthor.Items.Insert(0, author);
                    }
                    // Trims from the end, so the oldest names are dropped once the list grows past
                    // 20.
                    if (comboBoxWithHeadlineAuthor.Items.Count > 20)
                    {
                        do
                        {
                            int index = checked(comboBoxWithHeadlineAuthor.Items.Count - 1);
                            comboBoxWithHeadlineAuthor.Items.RemoveAt(index);
                        }
                        while (comboBoxWithHeadlineAuthor.Items.Count > 20);
                    }
                }
                // Writes the author read before the list edits back into Author, so removing or
                // inserting items cannot leave a different name in the box.
                Author = author;
            }
        }


        /// <summary>
        /// Keeps the first two status items fixed and treats the rest as a most-recently-used list.
        /// Example: [S0, S1, X, Y] with status Y becomes [S0, S1, Y, X]. Choosing S0 or S1 returns
        /// at once, leaving the list and Status untouched. Insert(2, …) needs at least two items
        /// already in the list.
        /// </summary>
        private void AddDropDownStatus()
        {
            string status = Status;
            if (!string.IsNullOrEmpty(status))
            {
                int statusIndex = comboBoxWithHeadlineStatus.Items.IndexOf(status);
                if (statusIndex >= 0 && statusIndex <= 1)
                {
                    GC.KeepAlive(this);
                    return;
                }
                if (comboBoxWithHeadlineStatus.Items.Contains(status))
                {
                    comboBoxWithHeadlineStatus.Items.Remove(status);
                }
                if (comboBoxWithHeadlineStatus.Items.Count == 2)
                {
                    comboBoxWithHeadlineStatus.Items.Add(status);
                }
                else
                {
                    comboBoxWithHeadlineStatus.Items.Insert(2, status);
                }
                // A cap of 22 is two fixed entries plus at most 20 custom ones; extra entries are
                // removed from the end.
                if (comboBoxWithHeadlineStatus.Items.Count > 22)
                {
                    do
                    {
                        int index = checked(comboBoxWithHeadlineStatus.Items.Count - 1);
                        comboBoxWithHeadlineStatus.Items.RemoveAt(index);
                    }
                    while (comboBoxWithHeadlineStatus.Items.Count > 22);
                }
            }
            Status = status;
        }


        /// <summary>
        /// Edits the first selected comment in a dialog. Nothing happens without a selection. On
        /// OK, the row's Tag and its text, date and viewpoint columns are replaced, the comment's
        /// GUID is moved between viewpoints, and the grid is re-sorted. The preview is refreshed
        /// after both OK and cancel.
        /// </summary>
        private void EditComment()
        {
            if (dataGridViewComments.SelectedRows.Count == 0)
            {
                GC.KeepAlive(this);
            }
            else
            {
                StringCollection stringCollection = new StringCollection();
                IEnumerator enumerator = comboBoxWithHeadlineAuthor.Items.GetEnumerator();
                object obj;
                try
                {
                    while (enumerator.MoveNext())
                    {
                        object objectValue = enumerator.Current;
                        // Each author item is cast to string, so the author drop-down must hold
                        // only strings.
                        stringCollection.Add((string)objectValue);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                SceneComment sceneCommentClone = (SceneComment)dataGridViewComments.SelectedRows[0].Tag;
                SceneCommentEditDialog sceneCommentEditDialog = new SceneCommentEditDialog(false, stringCollection, viewpointsBar.ButtonCount);
                sceneCommentEditDialog.UpdateThumnailButtonClick += new EventHandler(UpdateThumnailButtonClick);
                // The dialog gets sceneCommentClone.Clone(), while the row's Tag is replaced only
                // on OK with the dialog's result.
                sceneCommentEditDialog.SetSceneComment(sceneCommentClone.Clone());
                sceneCommentEditDialog.ViewpointIndexValue = 0;
                int viewpointNo = 0;
                int index = dataGridViewComments.SelectedRows[0].Index;
                object value = dataGridViewComments["ColumnViewpoint", index].Value;
                // Viewpoint numbers in the grid are 1-based, and 0 means none. A cell holding "3"
                // gives viewpointNo 3, while a blank or non-numeric cell leaves 0.
                if (value != null && int.TryParse(value.ToString(), out viewpointNo))
                {
                    sceneCommentEditDialog.ViewpointIndexValue = viewpointNo;
                }
                if (Application.ModalDialog.Show(sceneCommentEditDialog, this, "SceneCommentEditDialog.Size") == System.Windows.Forms.DialogResult.OK)
                {
                    UpdateCommentThumnail = sceneCommentEditDialog.UpdateCommentThumnail;
                    sceneCommentClone = sceneCommentEditDialog.GetSceneComment();
                    dataGridViewComments.SelectedRows[0].Tag = sceneCommentClone;
                    string comment = sceneCommentClone.Comment;
                    dataGridViewComments.SelectedRows[0].Cells[0].Value = comment;
                    dataGridViewComments.SelectedRows[0].Cells[1].Value = sceneCommentClone.Date.ToString(Scene.GetDisplayDateFormat());
                    int viewpointIndexValue = sceneCommentEditDialog.ViewpointIndexValue;
                    // A viewpoint index of 0 is shown as an empty cell rather than 0.
                    if (viewpointIndexValue > 0)
                    {
                        obj = viewpointIndexValue;
                    }
                    else
                    {
                        obj = "";
                    }
                    dataGridViewComments.SelectedRows[0].Cells[2].Value = obj;
                    if (viewpointNo > 0)
                    {
                        // When the comment moves between viewpoints, its GUID is removed from the
                        // old one and added to the new one, with both converted to 0-based
                        // indexes. Moving from viewpoint 3 to 1 calls RemoveCommentGuid(2, …) then
                        // SetCommentGuid(0, …). Moving to 0 only removes it.
                        if (sceneCommentEditDialog.ViewpointIndexValue != viewpointNo)
                        {
                            string guid = sceneCommentClone.Guid;
                            int index2 = checked(viewpointNo - 1);
                            ShadingForm.MarkupScene.Viewpoints.RemoveCommentGuid(index2, guid);
                            int viewpointIndexValue2 = sceneCommentEditDialog.ViewpointIndexValue;
                            if (viewpointIndexValue2 > 0)
                            {
                                string guid2 = sceneCommentClone.Guid;
                                ShadingForm.MarkupScene.Viewpoints.SetCommentGuid(checked(viewpointIndexValue2 - 1), guid2);
                            }
                        }
                        // The bar is scrolled to the comment's viewpoint even when it did not
                        // change, unless that button is already selected.
                        if (sceneCommentEditDialog.ViewpointIndexValue > 0)
                        {
                            int newButtonIndex = checked(sceneCommentEditDialog.ViewpointIndexValue - 1);
                            if (viewpointsBar.SelectedButtonIndex != newButtonIndex)
                            {
                                viewpointsBar.ScrollSelectButtonVisible(newButtonIndex);
                            }
                        }
                    }
                    else
                    {
                        // A comment that had no viewpoint is attached only if the dialog gave it
                        // one.
                        int viewpointIndexValue3 = sceneCommentEditDialog.ViewpointIndexValue;
                        if (viewpointIndexValue3 > 0)
                        {
                            string guid3 = sceneCommentClone.Guid;
                            ShadingForm.MarkupScene.Viewpoints.SetCommentGuid(checked(viewpointIndexValue3 - 1), guid3);
                            int buttonIndex = checked(sceneCommentEditDialog.ViewpointIndexValue - 1);
                            if (viewpointsBar.SelectedButtonIndex != buttonIndex)
                            {
                                viewpointsBar.ScrollSelectButtonVisible(buttonIndex);
                            }
                        }
                    }
                    // The edited text and date can change the row's place in the current sort
                    // order.
                    SortDataGridViewComments();
                }
                UpdateCommentPreview();
            }
        }


        /// <summary>
        /// Re-applies the column and direction the user sorted by. SortOrder None or Ascending both
        /// sort ascending. With no sorted column it falls back to Column2, descending.
        /// </summary>
        private void SortDataGridViewComments()
        {
            System.Windows.Forms.DataGridViewColumn sortedColumn = dataGridViewComments.SortedColumn;
            if (sortedColumn != null)
            {
                ListSortDirection listSortDirection = dataGridViewComments.SortOrder == System.Windows.Forms.SortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                dataGridViewComments.Sort(sortedColumn, listSortDirection);
            }
            else
            {
                dataGridViewComments.Sort(Column2, ListSortDirection.Descending);
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Loads a 360 image file into the celestial sphere info, creating the info object if there
        /// is none. It stores the extension without its dot ("photo.JPG" gives "JPG") and sets
        /// updateCelestialSphereInfoImage. The rotation and slope boxes are reset to 0 and the
        /// viewpoint pitch to 10. An empty path, a missing file or a null ShadingForm leaves
        /// everything unchanged. Any exception from loading or updating is shown in a message box
        /// and not rethrown.
        /// </summary>
        private void LoadImage360(string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                try
                {
                    if (ShadingForm != null)
                    {
                        Bitmap bitmap = Application.Tools.CreateImage(path);
                        pictureBoxImage360.Image = bitmap;
                        if (celestialSphereInfo == null)
                        {
                            celestialSphereInfo = new CelestialSphereInfo();
                        }
                        celestialSphereInfo.CelestialSphereImage = bitmap;
                        celestialSphereInfo.Extension = Path.GetExtension(path).TrimStart('.');
                        updateCelestialSphereInfoImage = true;
                        pictureBoxImage360.Enabled = true;
                        label13.Enabled = true;
                        label14.Enabled = true;
                        label15.Enabled = true;
                        comboBoxWithHeadlineImage360Rotation.Enabled = true;
                        comboBoxWithHeadlineImage360Rotation.ValueDouble = 0.0;
                        comboBoxWithHeadlineImage360DirectionY.Enabled = true;
                        comboBoxWithHeadlineImage360DirectionY.ValueDouble = 0.0;
                        comboBoxWithHeadlineImage360DirectionX.Enabled = true;
                        comboBoxWithHeadlineImage360DirectionX.ValueDouble = 0.0;
                        comboBoxWithHeadlineAnglePitch.Enabled = true;
                        // The angle pitch box shows the info's existing RotatePitch, or the
                        // default of a new object, rather than a fixed value.
                        comboBoxWithHeadlineAnglePitch.ValueDouble = celestialSphereInfo.RotatePitch;
                        comboBoxWithHeadlinePitch.Enabled = true;
                        comboBoxWithHeadlinePitch.ValueDouble = 10.0;
                        flatButtonImage360Delete.Enabled = true;
                        groupBoxImage360Control.Enabled = true;
                        CelestialSphereInfo value = celestialSphereInfo;
                        // Shares the same info object with the shading panel, as
                        // SetCelestialSphereInfo does.
                        ShadingForm.ShadingPanel.CelestialSphereInfo = value;
                        viewButtonImage360.Enabled = true;
                    }
                }
                catch (Exception ex)
                {
                    Exception e = ex;
                    Application.MessageBox.Show(this, e.Message);
                }
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Reads direction and elevation from their boxes, normalizes them the same way
        /// SetViewPointInfo does, and writes the view back through the View property so the shading
        /// panel receives the change.
        /// </summary>
        private void RotateViewPoint()
        {
            ShadingView view = ShadingForm.ShadingPanel.View;
            double direction = StringConvert.ToDouble(comboBoxWithHeadlineDirection.Text);
            view.Direction = (float)ShadingView.GetReviseAngle(direction);
            double elevation = StringConvert.ToDouble(comboBoxWithHeadlineElevation.Text);
            view.Elevation = (float)ShadingView.GetReviseHalf180Angle(elevation);
            ShadingForm.ShadingPanel.View = view;
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Returns the sphere image's axis vectors through the three ref parameters. Each unit axis
        /// is turned 180 about Z, then rotated about X by SlopeFrontBack, about Y by SlopeLeftRight
        /// and about Z by Azimuth. The order matters because these rotations do not commute.
        /// celestialSphereInfo must not be null.
        /// </summary>
        private void GetImage360Vector(ref ValleLia.Math.Point xVec, ref ValleLia.Math.Point yVec, ref ValleLia.Math.Point zVec)
        {
            checked
            {
                ValleLia.Math.Point xVector = ValleLia.Math.Point.XVector;
                xVec = xVector;
                ValleLia.Math.Point yVector = ValleLia.Math.Point.YVector;
                yVec = yVector;
                ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
                zVec = zVector;
                xVec.RotateZ(180.0);
                yVec.RotateZ(180.0);
                zVec.RotateZ(180.0);
                xVec.RotateX(celestialSphereInfo.SlopeFrontBack);
                xVec.RotateY(celestialSphereInfo.SlopeLeftRight);
                xVec.RotateZ(celestialSphereInfo.Azimuth);
                yVec.RotateX(celestialSphereInfo.SlopeFrontBack);
                yVec.RotateY(celestialSphereInfo.SlopeLeftRight);
                yVec.RotateZ(celestialSphereInfo.Azimuth);
                zVec.RotateX(celestialSphereInfo.SlopeFrontBack);
                zVec.RotateY(celestialSphereInfo.SlopeLeftRight);
                zVec.RotateZ(celestialSphereInfo.Azimuth);
                GC.KeepAlive(this);
            }
        }
    }
}
