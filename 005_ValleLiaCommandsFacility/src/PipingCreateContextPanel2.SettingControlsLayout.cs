/*
 * Lays out the parameter controls of a piping-creation panel for the current ParamType: optional
 * inputs are hidden first, and the alignment radio buttons are shown again. One branch then places
 * only the inputs that type needs, in a column to the right of typeListBox. Each control's
 * position comes from the one placed just before it, so the order of steps in a branch sets the
 * layout. The alignment panel, and the canvas panel for canvas types, usually go below the last
 * input. SetOffsetLength runs on every path once the layout is done.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Forms;

namespace ValleLia.Commands.Facility
{
    public partial class PipingCreateContextPanel2 : UserControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Each ParamType branch reads back the Location and Size of a control it has just placed
        /// and uses them to place the next one. Because of this, moving a step changes every
        /// control below it. Gaps come from the scaled dx, dy and y values computed near the top.
        /// All branches use the same column x, which is typeListBox's right edge plus dx. For
        /// example, a list at X=10 with width 120 and dx of 2 gives a column x of 132.
        /// </summary>
        private void SetupSettingControls()
        {
            // Every optional input is hidden before any branch runs, and each branch shows only
            // its own controls. If the method runs again for another type, nothing from the
            // earlier type stays visible. Removing this reset would leave stale inputs overlapping
            // the new column.
            scurveLengthTextBox.Visible = false;
            scurve2LengthTextBox.Visible = false;

            // These three curvature boxes belong to different type groups. The elbow box serves
            // Curvature, Branch, Branch3 and the Separater types, the circle box serves the
            // CircleElbow types, and the silent box serves the SilentElbow types.
            elbowCurvatureTextBox.Visible = false;
            circleElbowCurvatureTextBox.Visible = false;
            silentElbowCurvatureTextBox.Visible = false;

            // Both hopper panels start hidden. Hopper and CubeCylinderHopper show hopperPanel, and
            // BumpeHopper shows bumpHopperPanel.
            bumpHopperPanel.Visible = false;
            hopperPanel.Visible = false;

            // The offset length box is shared by several types and is placed under their first
            // input. Examples are Hopper, Scurve, Scurve2, Separater2 and Branch3.
            offsetLengthTextBox.Visible = false;

            // Branch2_SR shows all three of these boxes, while Branch2 shows only the Y box.
            branch2LengthYTextBox.Visible = false;
            branch2LengthCYTextBox.Visible = false;
            branch2LengthCXTextBox.Visible = false;

            // The canvas panel is shown only by the canvas variants, which place it below the
            // alignment panel.
            circleHopperLengthTextBox.Visible = false;
            canvasPanel.Visible = false;

            // The cardboard box type uses the labels as well as the text boxes, so both are reset
            // here.
            cardboardBoxWidthLabel.Visible = false;
            cardboardBoxHeightLabel.Visible = false;

            cardboardBoxWidthTextBox.Visible = false;
            cardboardBoxHeightTextBox.Visible = false;
            cardboardRectElbowCurvatureTextBox.Visible = false;
            cardboardRectHopperLengthTextBox.Visible = false;
            cardboardRectScurveLengthTextBox.Visible = false;
            cardboardRectBranchLengthTextBox.Visible = false;


            // All three alignment buttons are made visible again here. Later branches may hide the
            // middle button (Scurve, Scurve2, CardboardRectScurve) or all three (Separater3).
            // Without this reset, a button hidden for an earlier type would stay hidden.
            rightAlignmentRadioButton.Visible = true;
            leftAlignmentRadioButton.Visible = true;
            middleAlignmentRadioButton.Visible = true;

            // The panel is re-enabled on every call, so a disabled state from a previous call
            // never carries over. The check below then decides the final state.
            alignmentPanel.Enabled = true;
            // Alignment is locked when timing is set, or when a condition panel exists and reports
            // EnabledAlignment as false. A null conditionPanel leaves the panel enabled.
            if (timing || (conditionPanel != null && !conditionPanel.EnabledAlignment))
                alignmentPanel.Enabled = false;

            // These offsets are given in logical units and converted through DpiHelper.ToDevice,
            // so the gaps scale with display density. dx is the horizontal gap after typeListBox
            // and dy is the usual vertical gap below a control. y starts as a one-unit gap, but
            // some branches overwrite it with a coordinate.
            int dx = ValleLia.Application.DpiHelper.ToDevice(2);
            int dy = ValleLia.Application.DpiHelper.ToDevice(5);
            int y = ValleLia.Application.DpiHelper.ToDevice(1);

            // The left radio button goes back to this scaled spot in most branches. Its Location
            // is relative to the button's parent, so the spot is inside the alignment panel, not
            // the whole control.
            Point default_alignment_location = new Point(4, 44);
            default_alignment_location = ValleLia.Application.DpiHelper.ToDevice(default_alignment_location);

            // Control.Contains is true when the left button is a child of alignmentPanel at any
            // depth. The button is moved only when it lives in that panel, because only then does
            // a location in panel coordinates fit it.
            bool isleft = alignmentPanel.Contains(leftAlignmentRadioButton);
            // For Height there is no extra input, so the alignment panel sits at the top of the
            // column, level with typeListBox. Here y is reused to hold the column x, so it no
            // longer holds the one-unit gap.
            if (ParamType == ParamTypeFlags.Height) {
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                y = s3.Width + p3.X + dx;
                Point newPosition2 = new Point(y, p2.Y);
                alignmentPanel.Location = newPosition2;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else if (ParamType == ParamTypeFlags.Curvature) {
                // Curvature puts the elbow curvature box at the top of the column and the
                // alignment panel dy below it. For example, a box at Y=8 with height 23 and dy of
                // 5 puts the panel at Y=36.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                int x = s3.Width + p3.X + dx;
                Point p = new Point(x, p2.Y);
                elbowCurvatureTextBox.Location = p;
                elbowCurvatureTextBox.Visible = true;

                Point p4 = elbowCurvatureTextBox.Location;
                Size s4 = elbowCurvatureTextBox.Size;
                Point p5 = typeListBox.Location;
                Size s5 = typeListBox.Size;
                // Despite its name, x holds a vertical coordinate here: the bottom of the
                // curvature box plus dy.
                x = s4.Height + p4.Y + dy;
                Point newPosition2 = new Point(s5.Width + p5.X + dx, x);
                alignmentPanel.Location = newPosition2;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else if (ParamType == ParamTypeFlags.CurvatureCanvas) {
                // CurvatureCanvas uses the same layout as Curvature and adds the canvas panel
                // under the alignment panel. The alignment panel must be placed first, because the
                // canvas position is read from its Location and Size.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                y = s3.Width + p3.X + dx;
                Point p = new Point(y, p2.Y);
                elbowCurvatureTextBox.Location = p;
                elbowCurvatureTextBox.Visible = true;

                Point p4 = elbowCurvatureTextBox.Location;
                Size s4 = elbowCurvatureTextBox.Size;
                Point p5 = typeListBox.Location;
                Size s5 = typeListBox.Size;
                y = s4.Height + p4.Y + dy;
                Point newPosition2 = new Point(s5.Width + p5.X + dx, y);
                alignmentPanel.Location = newPosition2;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;

                // The canvas panel goes dy below the alignment panel's bottom, in the same column.
                Point p2a = alignmentPanel.Location;
                Size s3a = alignmentPanel.Size;
                Point p3a = typeListBox.Location;
                Size s3a2 = typeListBox.Size;
                int y_a = s3a.Height + p2a.Y + dy;
                Point default_alignment_location_y = new Point(s3a2.Width + p3a.X + dx, y_a);

                canvasPanel.Location = default_alignment_location_y;
                canvasPanel.Visible = true;
            } else if (ParamType == ParamTypeFlags.SilentElbow) {
                // SilentElbow uses the Curvature layout but with the silent elbow curvature box.
                // The alignment panel goes dy below it.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                y = s3.Width + p3.X + dx;
                Point p = new Point(y, p2.Y);
                silentElbowCurvatureTextBox.Location = p;
                silentElbowCurvatureTextBox.Visible = true;

                Point p4 = silentElbowCurvatureTextBox.Location;
                Size s4 = silentElbowCurvatureTextBox.Size;
                Point p5 = typeListBox.Location;
                Size s5 = typeListBox.Size;
                y = s4.Height + p4.Y + dy;
                Point newPosition1 = new Point(s5.Width + p5.X + dx, y);
                alignmentPanel.Location = newPosition1;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else if (ParamType == ParamTypeFlags.SilentElbowCanvas) {
                // SilentElbowCanvas repeats the SilentElbow layout and then stacks the canvas
                // panel under the alignment panel.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                y = s3.Width + p3.X + dx;
                Point p = new Point(y, p2.Y);
                silentElbowCurvatureTextBox.Location = p;
                silentElbowCurvatureTextBox.Visible = true;

                Point p4 = silentElbowCurvatureTextBox.Location;
                Size s4 = silentElbowCurvatureTextBox.Size;
                Point p5 = typeListBox.Location;
                Size s5 = typeListBox.Size;
                y = s4.Height + p4.Y + dy;
                Point newPosition1 = new Point(s5.Width + p5.X + dx, y);
                alignmentPanel.Location = newPosition1;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;

                // This reads the alignment panel's position just set above, so the canvas lands dy
                // below its bottom edge.
                Point p2a = alignmentPanel.Location;
                Size s3a = alignmentPanel.Size;
                Point p3a = typeListBox.Location;
                Size s3as = typeListBox.Size;
                int y_ = s3a.Height + p2a.Y + dy;
                Point default_alignment_location_y = new Point(s3as.Width + p3a.X + dx, y_);

                canvasPanel.Location = default_alignment_location_y;
                canvasPanel.Visible = true;
            } else if (ParamType == ParamTypeFlags.Hopper) {
                // The hopper inputs are loaded from the DuctJoint defaults each time this branch
                // runs. Any value entered earlier in these controls is replaced.
                hopperLengthTextBox.ValueDouble = DuctJoint.DefaultHopperLength;
                hopperAngleComboBox.ValueDouble = DuctJoint.DefaultHopperLimitAngle;
                // isAngleMode is 0 when the default is length mode and 1 otherwise. This makes the
                // two radio buttons complements of each other: exactly one of them is checked.
                byte isAngleMode = DuctJoint.DefaultHopperLengthMode ? (byte)0 : (byte)1;
                hopperAngleModeRadioButton.Checked = isAngleMode != 0;
                hopperLengthModeRadioButton.Checked = DuctJoint.DefaultHopperLengthMode;

                // The hopper panel takes the top slot of the column.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                int x = s3.Width + p3.X + dx;
                Point p = new Point(x, p2.Y);
                hopperPanel.Location = p;
                hopperPanel.Visible = true;

                Point p4 = hopperPanel.Location;
                Size s4 = hopperPanel.Size;
                Point p5 = typeListBox.Location;
                Size s5 = typeListBox.Size;
                // In this branch y was never reassigned, so it still holds the one-unit scaled
                // gap. The offset box therefore sits almost flush under the hopper panel, while
                // the alignment panel below uses the larger dy gap.
                x = s4.Height + p4.Y + y;
                Point newPosition1 = new Point(s5.Width + p5.X + dx, x);

                offsetLengthTextBox.Location = newPosition1;
                offsetLengthTextBox.Visible = true;

                Point p4a = offsetLengthTextBox.Location;
                Size s4a = offsetLengthTextBox.Size;
                Point p5a = typeListBox.Location;
                Size s5a = typeListBox.Size;
                // The alignment panel goes dy below the offset length box, making it the third
                // item in the column.
                x = s4a.Height + p4a.Y + dy;
                Point default_alignment_location_y = new Point(s5a.Width + p5a.X + dx, x);
                alignmentPanel.Location = default_alignment_location_y;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;

                // Only the input for the checked mode is editable: length mode enables the length
                // box, and angle mode enables the angle combo box.
                hopperLengthTextBox.Enabled = hopperLengthModeRadioButton.Checked;
                hopperAngleComboBox.Enabled = hopperAngleModeRadioButton.Checked;

            } else if (ParamType == ParamTypeFlags.Scurve) {
                // Scurve puts its length box at the top of the column, with the offset box flush
                // beneath it and no gap. The alignment panel goes dy further down.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                int x = s3.Width + p3.X + dx;
                Point p = new Point(x, p2.Y);
                scurveLengthTextBox.Location = p;
                scurveLengthTextBox.Visible = true;

                Point p4 = scurveLengthTextBox.Location;
                Size s4 = scurveLengthTextBox.Size;
                Point p5 = typeListBox.Location;
                Size s5 = typeListBox.Size;
                // No dy is added here, so the offset box's top edge equals the length box's bottom
                // edge.
                int height = s4.Height + p4.Y;
                Point newPosition1 = new Point(s5.Width + p5.X + dx, height);

                offsetLengthTextBox.Location = newPosition1;
                offsetLengthTextBox.Visible = true;

                Point p4q = offsetLengthTextBox.Location;
                Size s4q = offsetLengthTextBox.Size;
                Point p5q = typeListBox.Location;
                Size s5q = typeListBox.Size;
                // x holds a vertical coordinate here, as it does in the other stacked branches.
                x = s4q.Height + p4q.Y + dy;
                Point default_alignment_location_x = new Point(s5q.Width + p5q.X + dx, x);
                alignmentPanel.Location = default_alignment_location_x;
                // The middle button is hidden below, so the left button moves to the middle
                // button's current coordinates. The remaining buttons then show no gap where the
                // middle one was.
                if (isleft) {
                    Point p4z = middleAlignmentRadioButton.Location;
                    Point p5q2 = middleAlignmentRadioButton.Location;
                    Point p4zz = new Point(p5q2.X, p4z.Y);
                    leftAlignmentRadioButton.Location = p4zz;
                }
                // S-curve types offer only left and right alignment, so the middle button is
                // hidden.
                middleAlignmentRadioButton.Visible = false;
                // A stored Middle alignment is coerced to Left, so the setting never points at a
                // hidden button.
                if(Alignment==Align.Middle)
                    Alignment = Align.Left;
            } else if (ParamType == ParamTypeFlags.Scurve2) {
                // Scurve2 follows the Scurve layout with its own length box. It also hides the
                // middle alignment and coerces Middle to Left.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                int x = s3.Width + p3.X + dx;
                Point p = new Point(x, p2.Y);
                scurve2LengthTextBox.Location = p;
                scurve2LengthTextBox.Visible = true;

                Point p4a = scurve2LengthTextBox.Location;
                Size s4a = scurve2LengthTextBox.Size;
                Point p5a = typeListBox.Location;
                Size s5a = typeListBox.Size;
                // The offset box goes flush under the Scurve2 length box, with no dy gap.
                int height = s4a.Height + p4a.Y;
                Point newPosition1 = new Point(s5a.Width + p5a.X + dx, height);

                offsetLengthTextBox.Location = newPosition1;
                offsetLengthTextBox.Visible = true;

                Point p4q = offsetLengthTextBox.Location;
                Size s4q = offsetLengthTextBox.Size;
                Point p5q = typeListBox.Location;
                Size s5q = typeListBox.Size;
                x = s4q.Height + p4q.Y + dy;
                Point default_alignment_location_x = new Point(s5q.Width + p5q.X + dx, x);
                alignmentPanel.Location = default_alignment_location_x;
                if (isleft)
                {
                    Point p4z = middleAlignmentRadioButton.Location;
                    Point p5q2 = middleAlignmentRadioButton.Location;
                    Point p4zz = new Point(p5q2.X, p4z.Y);
                    leftAlignmentRadioButton.Location = p4zz;
                }
                // Same rule as Scurve: hide the middle button and move a Middle setting to Left.
                middleAlignmentRadioButton.Visible = false;
                if (Alignment == Align.Middle)
                    Alignment = Align.Left;

            } else if (ParamType == ParamTypeFlags.CubeCylinderHopper) {
                // CubeCylinderHopper shares the Hopper panel and layout but loads the
                // cube-cylinder defaults from DuctJoint. Any earlier input is overwritten each
                // time this branch runs.
                hopperLengthTextBox.ValueDouble = DuctJoint.DefaultCubeCylinderHopperLength;
                hopperAngleComboBox.ValueDouble = DuctJoint.DefaultCubeCylinderHopperLimitAngle;
                byte isAngleMode = DuctJoint.DefaultCubeCylinderHopperLengthMode ? (byte)0 : (byte)1;
                hopperAngleModeRadioButton.Checked = isAngleMode != 0;
                hopperLengthModeRadioButton.Checked = DuctJoint.DefaultCubeCylinderHopperLengthMode;

                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                int x = s3.Width + p3.X + dx;
                Point p = new Point(x, p2.Y);
                hopperPanel.Location = p;
                hopperPanel.Visible = true;

                Point p4 = hopperPanel.Location;
                Size s4 = hopperPanel.Size;
                Point p5 = typeListBox.Location;
                Size s5 = typeListBox.Size;
                // As in the Hopper branch, y still holds the one-unit gap here, because this
                // branch never reassigns it.
                x = s4.Height + p4.Y + y;
                Point point = new Point(s5.Width + p5.X + dx, x);

                offsetLengthTextBox.Location = point;
                offsetLengthTextBox.Visible = true;

                Point p4q = offsetLengthTextBox.Location;
                Size s4q = offsetLengthTextBox.Size;
                Point p5q = typeListBox.Location;
                Size s5q = typeListBox.Size;
                x = s4q.Height + p4q.Y + dy;
                Point default_alignment_location_x = new Point(s5q.Width + p5q.X + dx, x);
                alignmentPanel.Location = default_alignment_location_x;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;

                // The length box or the angle combo box is enabled to match whichever mode radio
                // button the defaults above checked.
                hopperLengthTextBox.Enabled = hopperLengthModeRadioButton.Checked;
                hopperAngleComboBox.Enabled = hopperAngleModeRadioButton.Checked;

            } else if (ParamType == ParamTypeFlags.BumpeHopper) {
                // BumpeHopper shows its own panel at the top of the column and puts the alignment
                // panel dy below it. No offset box is used here.
                Point p3 = typeListBox.Location;
                Point p4 = typeListBox.Location;
                Size s4 = typeListBox.Size;
                int x = s4.Width + p4.X + dx;
                Point p = new Point(x, p3.Y);
                bumpHopperPanel.Location = p;
                bumpHopperPanel.Visible = true;

                Point p5 = bumpHopperPanel.Location;
                Size s5 = bumpHopperPanel.Size;
                Point p6 = typeListBox.Location;
                Size s6 = typeListBox.Size;
                // The vertical position is the bump hopper panel's bottom plus dy.
                x = s5.Height + p5.Y + dy;
                Point newPosition1 = new Point(s6.Width + p6.X + dx, x);
                alignmentPanel.Location = newPosition1;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else if (ParamType == ParamTypeFlags.Branch) {
                // Branch uses the elbow curvature box at the top of the column, with alignment
                // below it. This is the same geometry as Curvature.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                y = s3.Width + p3.X + dx;
                Point p = new Point(y, p2.Y);
                elbowCurvatureTextBox.Location = p;
                elbowCurvatureTextBox.Visible = true;

                Point p4 = elbowCurvatureTextBox.Location;
                Size s4 = elbowCurvatureTextBox.Size;
                Point p5 = typeListBox.Location;
                Size s5 = typeListBox.Size;
                y = s4.Height + p4.Y + dy;
                Point newPosition = new Point(s5.Width + p5.X + dx, y);
                alignmentPanel.Location = newPosition;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else if (ParamType == ParamTypeFlags.Branch2_SR) {
                // Branch2_SR keeps each length box's designer Y coordinate and changes only its X.
                // The three boxes therefore keep their relative vertical spacing from the
                // designer.
                branch2LengthYTextBox.Visible = true;
                branch2LengthCYTextBox.Visible = true;
                branch2LengthCXTextBox.Visible = true;
                Point p2 = branch2LengthYTextBox.Location;
                Point p3 = typeListBox.Location;
                Size s1 = typeListBox.Size;
                // The Y length box is moved to the column's left edge.
                int x = s1.Width + p3.X + dx;
                Point newPosition = new Point(x, p2.Y);
                branch2LengthYTextBox.Location = newPosition;

                Point p4 = branch2LengthCYTextBox.Location;
                Point p5 = typeListBox.Location;
                Size size = typeListBox.Size;
                Size s2 = branch2LengthYTextBox.Size;
                Size s3 = branch2LengthCYTextBox.Size;
                // This places the CY box so that its right edge lines up with the Y box's right
                // edge. The formula is list X + list width + dx + Y width − CY width. For example,
                // list X=10, list width 120, dx 2, Y width 80 and CY width 60 give 152, so both
                // boxes end at 212.
                x = dx - s3.Width;
                x = s2.Width + x;
                x = size.Width + x;
                x = p5.X + x;
                Point p = new Point(x, p4.Y);
                branch2LengthCYTextBox.Location = p;

                Point p6 = branch2LengthCXTextBox.Location;
                Point p7 = typeListBox.Location;
                Size size2 = typeListBox.Size;
                // The CX box goes back to the column's left edge, again keeping its designer Y.
                x = size2.Width + p7.X + dx;
                Point newPosition3 = new Point(x, p6.Y);
                branch2LengthCXTextBox.Location = newPosition3;

                Point p8 = branch2LengthCXTextBox.Location;
                Size size2s = branch2LengthCXTextBox.Size;
                Point p9 = typeListBox.Location;
                Size size2a = typeListBox.Size;
                // The alignment panel goes dy below the CX box's bottom.
                x = size2s.Height + p8.Y + dy;
                Point newPosition2 = new Point(size2a.Width + p9.X + dx, x);
                alignmentPanel.Location = newPosition2;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else if (ParamType == ParamTypeFlags.Branch2) {
                // Branch2 shows only the Y length box, aligned to the column and kept at its
                // designer Y. The alignment panel goes dy below it.
                branch2LengthYTextBox.Visible = true;
                Point p2 = branch2LengthYTextBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                int x = s3.Width + p3.X + dx;
                Point newPosition2 = new Point(x, p2.Y);
                branch2LengthYTextBox.Location = newPosition2;

                Point p4 = branch2LengthYTextBox.Location;
                Size s4 = branch2LengthYTextBox.Size;
                Point p5 = typeListBox.Location;
                Size s5 = typeListBox.Size;
                x = s4.Height + p4.Y + dy;
                Point newPosition1 = new Point(s5.Width + p5.X + dx, x);
                alignmentPanel.Location = newPosition1;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else if (ParamType == ParamTypeFlags.Separater3) {
                // Separater3 shows the elbow curvature box at the top of the column and then hides
                // all three alignment buttons. The alignment panel is still positioned, but none
                // of its radio choices are visible for this type.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                y = s3.Width + p3.X + dx;
                Point p = new Point(y, p2.Y);
                elbowCurvatureTextBox.Location = p;
                elbowCurvatureTextBox.Visible = true;

                Point p4 = branch2LengthYTextBox.Location;
                Size s4 = branch2LengthYTextBox.Size;
                Point p5 = typeListBox.Location;
                Size s5 = typeListBox.Size;
                y = s4.Height + p4.Y + dy;
                Point newPosition2 = new Point(s5.Width + p5.X + dx, y);
                alignmentPanel.Location = newPosition2;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;

                // Hiding happens after the left button may have been moved, so the move has no
                // visible effect for this type.
                rightAlignmentRadioButton.Visible = false;
                leftAlignmentRadioButton.Visible = false;
                middleAlignmentRadioButton.Visible = false;

            } else if (ParamType == ParamTypeFlags.Separater2) {
                // Separater2 stacks the curvature box and then the offset box flush beneath it.
                // The alignment panel goes dy below the offset box.
                Point p5 = typeListBox.Location;
                Point p6 = typeListBox.Location;
                Size s6 = typeListBox.Size;
                int x = s6.Width + p6.X + dx;
                Point p = new Point(x, p5.Y);
                elbowCurvatureTextBox.Location = p;
                elbowCurvatureTextBox.Visible = true;

                Point p1 = elbowCurvatureTextBox.Location;
                Size s2 = elbowCurvatureTextBox.Size;
                Point p4 = typeListBox.Location;
                Size s5 = typeListBox.Size;
                // No gap is added, so the offset box touches the bottom of the curvature box.
                int height = s2.Height + p1.Y;
                Point newPosition = new Point(s5.Width + p4.X + dx, height);

                offsetLengthTextBox.Location = newPosition;
                offsetLengthTextBox.Visible = true;

                Point p1q = offsetLengthTextBox.Location;
                Size s2q = offsetLengthTextBox.Size;
                Point p4q = typeListBox.Location;
                Size s5q = typeListBox.Size;
                x = s2q.Height + p1q.Y + dy;
                Point default_alignment_location_x = new Point(s5q.Width + p4q.X + dx, x);
                alignmentPanel.Location = default_alignment_location_x;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;

            } else if (ParamType == ParamTypeFlags.Branch3) {
                // Branch3 uses the same stack as Separater2: curvature box, then the offset box
                // flush beneath it, then the alignment panel after a dy gap.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                y = s3.Width + p3.X + dx;
                Point p = new Point(y, p2.Y);
                elbowCurvatureTextBox.Location = p;
                elbowCurvatureTextBox.Visible = true;

                Point p4b = elbowCurvatureTextBox.Location;
                Size s4b = elbowCurvatureTextBox.Size;
                Point p5b = typeListBox.Location;
                Size s5b = typeListBox.Size;
                // The offset box's top edge is set to the curvature box's bottom edge.
                int height = s4b.Height + p4b.Y;
                Point newPosition = new Point(s5b.Width + p5b.X + dx, height);

                offsetLengthTextBox.Location = newPosition;
                offsetLengthTextBox.Visible = true;

                Point p4 = offsetLengthTextBox.Location;
                Size s4 = offsetLengthTextBox.Size;
                Point p5 = typeListBox.Location;
                Size s5 = typeListBox.Size;
                y = s4.Height + p4.Y + dy;
                Point newPosition1 = new Point(s5.Width + p5.X + dx, y);
                alignmentPanel.Location = newPosition1;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else if (ParamType == ParamTypeFlags.CircleElbow) {
                // CircleElbow places the circle elbow curvature box at the top of the column and
                // the alignment panel dy below it.
                Point p3 = typeListBox.Location;
                Point p4 = typeListBox.Location;
                Size s4 = typeListBox.Size;
                int x = s4.Width + p4.X + dx;
                Point p = new Point(x, p3.Y);
                circleElbowCurvatureTextBox.Location = p;
                circleElbowCurvatureTextBox.Visible = true;

                Point p5 = circleElbowCurvatureTextBox.Location;
                Size s5 = circleElbowCurvatureTextBox.Size;
                Point p6 = typeListBox.Location;
                Size s6 = typeListBox.Size;
                x = s5.Height + p5.Y + dy;
                Point newPosition1 = new Point(s6.Width + p6.X + dx, x);
                alignmentPanel.Location = newPosition1;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else if (ParamType == ParamTypeFlags.CircleElbowCanvas) {
                // CircleElbowCanvas uses the CircleElbow layout and adds the canvas panel under
                // the alignment panel.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                y = s3.Width + p3.X + dx;
                Point p = new Point(y, p2.Y);
                circleElbowCurvatureTextBox.Location = p;
                circleElbowCurvatureTextBox.Visible = true;

                Point p5 = circleElbowCurvatureTextBox.Location;
                Size s5 = circleElbowCurvatureTextBox.Size;
                Point p6 = typeListBox.Location;
                Size s6 = typeListBox.Size;
                y = s5.Height + p5.Y + dy;
                Point newPosition1 = new Point(s6.Width + p6.X + dx, y);
                alignmentPanel.Location = newPosition1;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;

                // This reads the alignment panel's new location, so this step must stay after the
                // panel is moved.
                Point p2a = alignmentPanel.Location;
                Size s3a = alignmentPanel.Size;
                Point p3a = typeListBox.Location;
                Size s3as = typeListBox.Size;
                int y_ = s3a.Height + p2a.Y + dy;
                Point default_alignment_location_y2 = new Point(s3as.Width + p3a.X + dx, y_);

                canvasPanel.Location = default_alignment_location_y2;
                canvasPanel.Visible = true;

            } else if (ParamType == ParamTypeFlags.CircleHopper) {
                // CircleHopper shows only its length box, with the alignment panel dy below it.
                Point p3 = typeListBox.Location;
                Point p4 = typeListBox.Location;
                Size s4 = typeListBox.Size;
                int x = s4.Width + p4.X + dx;
                Point p = new Point(x, p3.Y);
                circleHopperLengthTextBox.Location = p;
                circleHopperLengthTextBox.Visible = true;

                Point p5 = circleHopperLengthTextBox.Location;
                Size s5 = circleHopperLengthTextBox.Size;
                Point p6 = typeListBox.Location;
                Size s6 = typeListBox.Size;
                x = s5.Height + p5.Y + dy;
                Point newPosition1 = new Point(s6.Width + p6.X + dx, x);
                alignmentPanel.Location = newPosition1;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else if (ParamType == ParamTypeFlags.Canvas) {
                // Canvas has no numeric input. The alignment panel takes the top slot, and the
                // canvas panel goes dy below it.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                y = s3.Width + p3.X + dx;
                Point p = new Point(y, p2.Y);
                alignmentPanel.Location = p;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;

                // The canvas position depends on the alignment panel just placed: its bottom edge
                // plus dy.
                Point p4q = alignmentPanel.Location;
                Size s4q = alignmentPanel.Size;
                Point p5q = typeListBox.Location;
                Size s5q = typeListBox.Size;
                y = s4q.Height + p4q.Y + dy;
                Point default_alignment_location_y = new Point(s5q.Width + p5q.X + dx, y);
                canvasPanel.Location = default_alignment_location_y;
                canvasPanel.Visible = true;
            } else if (ParamType == ParamTypeFlags.CardboardRectElbow) {
                // CardboardRectElbow puts its curvature box at the top of the column and the
                // alignment panel below it.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s3 = typeListBox.Size;
                int x = s3.Width + p3.X + dx;
                Point p = new Point(x, p2.Y);
                cardboardRectElbowCurvatureTextBox.Location = p;
                cardboardRectElbowCurvatureTextBox.Visible = true;

                Point p5 = cardboardRectElbowCurvatureTextBox.Location;
                Size s5 = circleElbowCurvatureTextBox.Size;
                Point p6 = typeListBox.Location;
                Size s6 = typeListBox.Size;
                x = s5.Height + p5.Y + dy;
                Point newPosition1 = new Point(s6.Width + p6.X + dx, x);
                alignmentPanel.Location = newPosition1;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else if (ParamType == ParamTypeFlags.CardboardRectHopper) {
                // CardboardRectHopper stacks its length box and then the offset box with no gap
                // between them. The alignment panel goes dy below the offset box.
                Point p3 = typeListBox.Location;
                Point p4 = typeListBox.Location;
                Size s4 = typeListBox.Size;
                int x = s4.Width + p4.X + dx;
                Point p = new Point(x, p3.Y);
                cardboardRectHopperLengthTextBox.Location = p;
                cardboardRectHopperLengthTextBox.Visible = true;

                Point p5a = cardboardRectHopperLengthTextBox.Location;
                Size s5a = cardboardRectHopperLengthTextBox.Size;
                Point p5b = typeListBox.Location;
                Size s5b = typeListBox.Size;
                // No dy is added, so the offset box sits flush under the hopper length box.
                int height = s5a.Height + p5a.Y;
                Point newPosition1 = new Point(s5b.Width + p5b.X + dx, height);

                offsetLengthTextBox.Location = newPosition1;
                offsetLengthTextBox.Visible = true;

                Point p5q = offsetLengthTextBox.Location;
                Size s5q = offsetLengthTextBox.Size;
                Point p5z = typeListBox.Location;
                Size s5z = typeListBox.Size;
                x = s5q.Height + p5q.Y + dy;
                Point default_alignment_location_x = new Point(s5z.Width + p5z.X + dx, x);
                alignmentPanel.Location = default_alignment_location_x;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else if (ParamType == ParamTypeFlags.CardboardRectScurve) {
                // CardboardRectScurve stacks its length box and the offset box flush, then adds
                // the alignment panel after a dy gap. Like the other S-curve types, it drops the
                // middle alignment option.
                Point p3 = typeListBox.Location;
                Point p4 = typeListBox.Location;
                Size s4 = typeListBox.Size;
                int x = s4.Width + p4.X + dx;
                Point p = new Point(x, p3.Y);
                cardboardRectScurveLengthTextBox.Location = p;
                cardboardRectScurveLengthTextBox.Visible = true;

                Point p4q = cardboardRectScurveLengthTextBox.Location;
                Size s5q = cardboardRectScurveLengthTextBox.Size;
                Point p6q = typeListBox.Location;
                Size s6q = typeListBox.Size;
                // The offset box's top edge equals the scurve length box's bottom edge.
                int height = s5q.Height + p4q.Y;
                Point newPosition1 = new Point(s6q.Width + p6q.X + dx, height);

                offsetLengthTextBox.Location = newPosition1;
                offsetLengthTextBox.Visible = true;

                p4 = offsetLengthTextBox.Location;
                Size s4b = offsetLengthTextBox.Size;
                Point p5 = typeListBox.Location;
                Size s5 = typeListBox.Size;
                y = s4b.Height + p4.Y + dy;
                Point newPosition = new Point(s5.Width + p5.X + dx, y);
                alignmentPanel.Location = newPosition;
                // The left button takes the middle button's coordinates so the two visible choices
                // close up.
                if (isleft) {
                    Point p5_1 = middleAlignmentRadioButton.Location;
                    Point p6_1 = middleAlignmentRadioButton.Location;
                    Point p6_2 = new Point(p6_1.X, p5_1.Y);
                    leftAlignmentRadioButton.Location = p6_2;
                }
                // The middle button is hidden and a Middle setting falls back to Left, matching
                // Scurve and Scurve2.
                middleAlignmentRadioButton.Visible = false;
                if (Alignment == Align.Middle)
                    Alignment = Align.Left;
            } else if (ParamType == ParamTypeFlags.CardboardRectBranch) {
                // CardboardRectBranch shows its length box at the top of the column, with the
                // alignment panel dy below it.
                Point p3 = typeListBox.Location;
                Point p4 = typeListBox.Location;
                Size s4 = typeListBox.Size;
                int x = s4.Width + p4.X + dx;
                Point p = new Point(x, p3.Y);
                cardboardRectBranchLengthTextBox.Location = p;
                cardboardRectBranchLengthTextBox.Visible = true;

                Point p5q = cardboardRectBranchLengthTextBox.Location;
                Size s5q = cardboardRectBranchLengthTextBox.Size;
                Point p6q = typeListBox.Location;
                Size s6q = typeListBox.Size;
                x = s5q.Height + p5q.Y + dy;
                Point newPosition1 = new Point(s6q.Width + p6q.X + dx, x);
                alignmentPanel.Location = newPosition1;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else if (ParamType == ParamTypeFlags.CardboardBox) {
                // CardboardBox is the only branch that places labels. Each label and text box pair
                // is stacked in the column before the alignment panel.
                Point p3 = typeListBox.Location;
                Point p4 = typeListBox.Location;
                Size s4 = typeListBox.Size;
                int x = s4.Width + p4.X + dx;
                Point p = new Point(x, p3.Y);

                // The width label, width box, height label and height box are stacked flush with
                // no gaps between them. The alignment panel goes below the height box.
                cardboardBoxWidthLabel.Location = p;
                cardboardBoxWidthLabel.Visible = true;

                Point p5a = cardboardBoxWidthLabel.Location;
                Size s5a = cardboardBoxWidthLabel.Size;
                Point p5b = typeListBox.Location;
                Size s5b = typeListBox.Size;
                int height = s5a.Height + p5a.Y;
                Point newPosition1 = new Point(s5b.Width + p5b.X + dx, height);

                cardboardBoxWidthTextBox.Location = newPosition1;
                cardboardBoxWidthTextBox.Visible = true;


                Point p5q = cardboardBoxWidthTextBox.Location;
                Size s5q = cardboardBoxWidthTextBox.Size;
                Point p5z = typeListBox.Location;
                Size s5z = typeListBox.Size;
                height = s5q.Height + p5q.Y;
                Point default_alignment_location_p5s = new Point(s5z.Width + p5z.X + dx, height);


                cardboardBoxHeightLabel.Location = default_alignment_location_p5s;
                cardboardBoxHeightLabel.Visible = true;


                Point p4q = cardboardBoxHeightLabel.Location;
                Size s4q = cardboardBoxHeightLabel.Size;
                Point p5q4 = typeListBox.Location;
                Size s5q4 = typeListBox.Size;
                height = s4q.Height + p4q.Y;
                Point default_alignment_location_h = new Point(s5q4.Width + p5q4.X + dx, height);

                cardboardBoxHeightTextBox.Location = default_alignment_location_h;
                cardboardBoxHeightTextBox.Visible = true;

                // Only this last step adds dy, so the gap comes after the height box.
                Point p6q = cardboardBoxHeightTextBox.Location;
                Size s6q = cardboardBoxHeightTextBox.Size;
                x = s6q.Height + p6q.Y + dy;
                alignmentPanel.Location = new Point(s5q4.Width + p5q4.X + dx, x);
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            } else {
                // Types with no extra input, including any value not matched above, place the
                // alignment panel at the top of the column, level with typeListBox.
                Point p2 = typeListBox.Location;
                Point p3 = typeListBox.Location;
                Size s4 = typeListBox.Size;
                int x = s4.Width + p3.X + dx;
                Point newPosition = new Point(x, p2.Y);
                alignmentPanel.Location = newPosition;
                if (isleft)
                    leftAlignmentRadioButton.Location = default_alignment_location;
            }

            // SetOffsetLength runs after every branch, once the offset box's visibility and
            // position are final.
            SetOffsetLength();
        }
    }
}
