/*
 * Shows one checkbox whose checked state is the inverse of a facility's
 * IsDefaultSingleOffsetSimplePaperScale flag. The box can be filled from another panel of the same
 * type or from a set of entities. SetEntities reads the box's state from the entities.
 * InitializeContext copies the enabled, checked or mixed state from another panel and remembers
 * that panel as the target for later edits. While either method writes the box, skipEvent is
 * raised so the change handler stays quiet. A user click then writes the new value back to the
 * remembered panel or, when there is none, raises
 * IsDefaultSingleOffsetSimplePaperScaleCheckedChanged; an indeterminate box forwards nothing.
 */
namespace ValleLia.Commands.Facility
{
    using static ValleLia.Application;
    using ValleLia.Math;
    using System;
    using System.Windows.Forms;

    public class SingleOffsetExPanel : UserControl, ICommandChildPanel
    {
        private System.Windows.Forms.CheckBox scaleEffectCheckBox;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Set while the panel changes the checkbox itself, in InitializeContext and SetEntities,
        /// so ScaleEffectCheckBox_CheckedChanged does not forward those changes.
        /// </summary>
        private bool skipEvent;
        /// <summary>
        /// Set only by InitializeContext; when present, user changes are pushed to this panel
        /// instead of raising the event.
        /// </summary>
        private SingleOffsetExPanel parentRibbon;

        public event EventHandler IsDefaultSingleOffsetSimplePaperScaleCheckedChanged;

        public SingleOffsetExPanel()
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            base.Text = "編集方法";
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SingleOffsetExPanel));
            this.scaleEffectCheckBox = new System.Windows.Forms.CheckBox();
            base.SuspendLayout();
            resources.ApplyResources(this.scaleEffectCheckBox, "scaleEffectCheckBox");
            this.scaleEffectCheckBox.Name = "scaleEffectCheckBox";
            this.scaleEffectCheckBox.UseVisualStyleBackColor = true;
            this.scaleEffectCheckBox.CheckedChanged += new EventHandler(this.ScaleEffectCheckBox_CheckedChanged);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.scaleEffectCheckBox);
            this.Name = "SingleOffsetExPanel";
            base.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The other panel's state is copied before that panel is stored in parentRibbon, under
        /// skipEvent, so the copy itself is never sent back to it. A mixed source leaves this box
        /// Indeterminate instead of copying the boolean.
        /// </summary>
        public void InitializeContext(SingleOffsetExPanel parentRibbon)
        {
            this.skipEvent = true;
            this.IsDefaultSingleOffsetSimplePaperScaleCheckEnabled = parentRibbon.IsDefaultSingleOffsetSimplePaperScaleCheckEnabled;
            if (parentRibbon.IsDefaultSingleOffsetSimplePaperScaleMixed)
            {
                this.scaleEffectCheckBox.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            }
            else
            {
                this.IsDefaultSingleOffsetSimplePaperScale = parentRibbon.IsDefaultSingleOffsetSimplePaperScale;
            }
            this.parentRibbon = parentRibbon;
            base.Height = (int) Calc.RoundUp(DpiHelper.ToDevice(22.0), 0);
            this.skipEvent = false;
        }

        public bool IsDefaultSingleOffsetSimplePaperScaleCheckEnabled
        {
            get => 
                this.scaleEffectCheckBox.Enabled;
            set => 
                this.scaleEffectCheckBox.Enabled = value;
        }

        public bool IsDefaultSingleOffsetSimplePaperScaleMixed
        {
            get
            {
                bool isMixed;
                if (this.scaleEffectCheckBox.CheckState == System.Windows.Forms.CheckState.Indeterminate)
                {
                    isMixed = true;
                }
                else
                {
                    isMixed = false;
                }
                return isMixed;
            }
        }

        /// <summary>
        /// Inverted against the checkbox: checked means false and unchecked means true. An
        /// indeterminate CheckBox also reports Checked, so the getter returns false then; check
        /// IsDefaultSingleOffsetSimplePaperScaleMixed first.
        /// </summary>
        public bool IsDefaultSingleOffsetSimplePaperScale
        {
            get
            {
                bool isDefault;
                if (this.scaleEffectCheckBox.Checked)
                {
                    isDefault = false;
                }
                else
                {
                    isDefault = true;
                }
                return isDefault;
            }
            set => 
                this.scaleEffectCheckBox.Checked = !value;
        }

        public virtual void AcquireParameters()
        {
        }

        public virtual void UpdateParameters()
        {
        }

        /// <summary>
        /// Reduces the facility entities to one state. If all agree, the box takes that state; any
        /// disagreement gives Indeterminate and stops the loop; no facility at all leaves
        /// Unchecked. For example, flags true, true, false map to Unchecked, Unchecked, Checked,
        /// and the third differs, so the result is Indeterminate. Entities of other types are
        /// skipped.
        /// </summary>
        public void SetEntities(ValleLia.Databases.DbEntities entities)
        {
            ValleLia.Entities.Facility.FacilityEntity facility;
            System.Windows.Forms.CheckState state = System.Windows.Forms.CheckState.Unchecked;
            bool hasFirst = false;
            foreach (ValleLia.Databases.DbEntity current in entities)
            {
                if (current is ValleLia.Entities.Facility.FacilityEntity)
                {
                    facility = (ValleLia.Entities.Facility.FacilityEntity) current;
                }
                else
                {
                    continue;
                }
                System.Windows.Forms.CheckState state1;
                if (facility.IsDefaultSingleOffsetSimplePaperScale)
                {
                    state1 = System.Windows.Forms.CheckState.Unchecked;
                }
                else
                {
                    state1 = System.Windows.Forms.CheckState.Checked;
                }
                if (!hasFirst)
                {
                    state = state1;
                    hasFirst = true;
                    continue;
                }
                if (state1 != state)
                {
                    state = System.Windows.Forms.CheckState.Indeterminate;
                    break;
                }
            }
            this.skipEvent = true;
            this.scaleEffectCheckBox.CheckState = state;
            this.skipEvent = false;
        }

        /// <summary>
        /// Acts on user changes only. The flag is written to parentRibbon through its setter, which
        /// changes that panel's checkbox and so runs that panel's own handler when the value
        /// differs.
        /// </summary>
        public void ScaleEffectCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.skipEvent && !this.IsDefaultSingleOffsetSimplePaperScaleMixed)
            {
                if (this.parentRibbon != null)
                {
                    this.parentRibbon.IsDefaultSingleOffsetSimplePaperScale = this.IsDefaultSingleOffsetSimplePaperScale;
                }
                else if (this.IsDefaultSingleOffsetSimplePaperScaleCheckedChanged != null)
                {
                    this.IsDefaultSingleOffsetSimplePaperScaleCheckedChanged(sender, e);
                }
            }
        }
    }
}
