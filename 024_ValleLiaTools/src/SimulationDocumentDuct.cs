/*
 * Extends the simulation document with a fan code for the default group. Since the default group
 * is never stored, its fan code is kept on the document instead. The code is saved after the base
 * data under baseKey + "FanCodeOfDefaultGroup", and is read back only if the base Load succeeds.
 * Copy takes it over only when the source is also a duct document.
 */
namespace ValleLia.Tools
{
    public abstract class SimulationDocumentDuct : SimulationDocument
    {
        #region Property

        public override SimulationClassification Classification
        {
            get
            {
                return SimulationClassification.Unknown;
            }
        }

        public string FanCodeOfDefaultGroup
        {
            get
            {
                return fanCodeOfDefaultGroup;
            }
        }

        #endregion

        #region Implementation

        public virtual void SetFanCodeOfDefaultGroup(string value)
        {
            fanCodeOfDefaultGroup = value;
        }

        #region load and save

        public override bool Load(string baseKey, SettingsProvider setting)
        {
            // A failed base Load leaves the fan code at its current value.
            if (base.Load(baseKey, setting) == false) return false;

            string fanCodeOfDefaultGroup = "";
            setting.GetValue(baseKey + "FanCodeOfDefaultGroup", ref fanCodeOfDefaultGroup);
            this.fanCodeOfDefaultGroup = fanCodeOfDefaultGroup;

            return true;
        }

        public override bool Save(string baseKey, SettingsProvider setting)
        {
            if (base.Save(baseKey, setting) == false) return false;

            setting.SetValue(baseKey + "FanCodeOfDefaultGroup", fanCodeOfDefaultGroup);

            return true;
        }

        #endregion

        public override void Copy(SimulationDocument sourceDocument)
        {
            base.Copy(sourceDocument);
            // Copying from a non-duct document keeps this document's current fan code.
            if (sourceDocument is SimulationDocumentDuct)
            {
                this.fanCodeOfDefaultGroup = (sourceDocument as SimulationDocumentDuct).fanCodeOfDefaultGroup;
            }
        }

        #endregion

        #region Field

        private string fanCodeOfDefaultGroup;

        #endregion
    }
}
