using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Imaging;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Commands.DWGdirect;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using RebroLinkForRevit.Geometries;


namespace ValleLia.Commands.RebroLink
{
    #region class RevitMEPSystemMapping
    /// <summary>
    /// A class that holds the MEP system mapping information for Revit.
    /// </summary>
    public class RevitMEPDuctSystemMapping : RevitMEPSystemMapping
    {
        /// <summary>
        /// The sub-set for rectangualr duct parts.
        /// </summary>
        public uint RectDuctPartsSubSetID;

        /// <summary>
        /// The sub-set for circle duct parts.
        /// </summary>
        public uint CircleDuctPartsSubSetID;

        /// <summary>
        /// The sub-set for flexible duct parts.
        /// </summary>
        public uint FlexibleDuctPartsSubSetID;
    }
    #endregion //class RevitMEPDuctSystemMapping

    #region class RevitMEPPipingSystemMapping
    /// <summary>
    /// A class that holds the MEP system mapping information for Revit.
    /// </summary>
    public class RevitMEPPipingSystemMapping : RevitMEPSystemMapping
    {
        /// <summary>
        /// The sub-set for pipes parts.
        /// </summary>
        public uint PipePartsSubSetID;
    }
    #endregion //class RevitMEPPipingSystemMapping

    #region interface IRevitExportSettingsExPanel
    /// <summary>
    /// An interface to set the basic export settings extension panel.
    /// </summary>
    public interface IRevitExportSettingsExPanel
    {
        /// <summary>
        /// Sets the export settings.
        /// </summary>
        /// <param name="exportSettings">The export settings.</param>
        void SetSettings(RevitExportSettings exportSettings);

        /// <summary>
        /// Gets the export settings.
        /// </summary>
        /// <param name="exportSettings">The export settings.</param>
        void GetSettings(RevitExportSettings exportSettings);

        /// <summary>
        /// Intializes the settings dialog.
        /// </summary>
        /// <param name="ownerCommand">Owner command, is this command instance.</param>
        /// <param name="ownerDialog">The command dialog that calls the method.</param>
        void InitializeSettingsDialog(Command ownerCommand, RevitExportSettingsDialog ownerDialog);

        /// <summary>
        /// Determines whether the settings are valid and have no conflicts.
        /// If the settings are not valid, a message is given.
        /// </summary>
        /// <param name="invalidMessage">The invalid message.</param>
        /// <returns>
        ///   <c>true</c> if input is valid; otherwise, <c>false</c>.
        /// </returns>
        bool IsValid(ref string invalidMessage);
    }
    #endregion //interface IRevitExportSettingsExPanel

    #region interface IRevitExportSettingsExDebugPanel
    /// <summary>
    /// An interface to set the basic export debug settings extension panel.
    /// </summary>
    public interface IRevitExportSettingsExDebugPanel
    {
        /// <summary>
        /// Acquires the parameters given by the debug controls.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="settings">The settings.</param>
        void AcquireParameters(string key, SettingsProvider settings);

        /// <summary>
        /// Updates the parameters to the debug controls.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="settings">The settings.</param>
        void UpdateParameters(string key, SettingsProvider settings);
    }
    #endregion //interface IRevitExportSettingsExDebugPanel

    #region delegate RevitImportSettingsMappingSortChangingEventHandler
    /// <summary>
    /// Delegate RevitImportSettingsMappingSortChangingEventHandler.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The parameter actions to watch for, type RevitImportSettingsMappingSortChangingEventArgs.</param>
    public delegate void RevitImportSettingsMappingSortChangingEventHandler(object sender, RevitImportSettingsMappingSortChangingEventArgs e);

    #endregion //RevitImportSettingsMappingSortChangingEventHandler

    #region delegate DropDownPurposeListSelectedEventHandler
    /// <summary>
    /// Delegate DropDownFormPurposeListSelectedEventHandler.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="purposeID">The purposeID of the entity.</param>
    public delegate void DropDownFormPurposeListSelectedEventHandler(object sender, UInt32 purposeID);
    #endregion //DropDownFormPurposeListSelectedEventHandler

    #region delegates FamilyParameterDialogSelectedEventHandler, FamilyPropertyDialogSelectedEventHandler
    
    /// <summary>
    /// Delegate FamilyParameterDialogSelectedEventHandler.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="parameterName">The parameter to watch for, type String.</param>
    public delegate void FamilyParameterDialogSelectedEventHandler(object sender, string parameterName);

    /// <summary>
    /// Delegate FamilyPropertyDialogSelectedEventHandler.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="properties">A dictionary of properties to watch in string format.</param>
    public delegate void FamilyPropertyDialogSelectedEventHandler(object sender, Dictionary<string, string> properties);

    #endregion //FamilyParameterDialogSelectedEventHandler, FamilyPropertyDialogSelectedEventHandler
}
