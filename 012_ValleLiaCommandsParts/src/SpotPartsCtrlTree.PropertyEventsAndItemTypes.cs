/*
 * Event handlers for a parts editor control copy each edited value into Arg under PreviousItemID
 * and a fixed key string. Some handlers also send the value to the property tab through
 * UpdatePropertyTab. Every handler returns at once when Arg is null or Arg.DataChangeing is true.
 * The light panel handlers also return when GetPartsItem finds no parts item. The file also
 * declares a holder for drag data, the item kind enum, a list entry type that builds a PartsID,
 * and the Dispose override that releases removable controls before base disposal.
 */
namespace ValleLia.Commands.Parts
{
    #region Using
    using ValleLia.Databases;
    using ValleLia.Entities.Drawing;
    using ValleLia.Entities.General;
    using ValleLia.Forms;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using ValleLia.Entities;
    using System.Runtime.InteropServices;
    using ValleLia.Math;
    using System.Windows.Forms;
    using ValleLia.Drawing;
    #endregion Using

    #region SpotPartsCtrlTree
    public partial class SpotPartsCtrlTree : SpotPartsControl, IMoveFocusByEnterKey
    {
        #region Property change event
        #region ElPhase
        /// <summary>
        /// Stores ElPhase under the key "ElPhase" and shows it on the property tab. The value is
        /// passed as it is, with no ToString call, unlike the ElVoltage and current handlers below.
        /// </summary>
        private void ValueBoxElPhase_ValueChanged(Object sender, EventArgs e)
        {
            // The guard comes before any write, so nothing is stored while Arg.DataChangeing is
            // true. Every value this file stores is keyed by the pair of PreviousItemID and the
            // name string.
            if (Arg == null || Arg.DataChangeing) return;
            Arg.SetPreviousValue(PreviousItemID, "ElPhase", ElPhase);
            UpdatePropertyTab("ElPhase", ElPhase);
        }
        #endregion ElPhase
        #region ElVoltage
        private void ValueBoxElVoltage_ValueChanged(Object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            // The same ToString result goes to Arg and to the property tab, so both hold the same
            // text.
            Arg.SetPreviousValue(PreviousItemID, "ElVoltage", ElVoltage.ToString());
            UpdatePropertyTab("ElVoltage", ElVoltage.ToString());
            // GC.KeepAlive only keeps this control reachable up to this point and has no other
            // effect on the stored value.
            GC.KeepAlive(this);
        }
        #endregion ElVoltage
        #region ElOpeRatedCurrent
        private void ValueBoxElOpeRatedCurrent_ValueChanged(Object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            Arg.SetPreviousValue(PreviousItemID, "ElOpeRatedCurrent", ElOpeRatedCurrent.ToString());
            UpdatePropertyTab("ElOpeRatedCurrent", ElOpeRatedCurrent.ToString());
            GC.KeepAlive(this);
        }
        #endregion ElOpeRatedCurrent
        #region ElOpeMaxCurrent
        private void ValueBoxElOpeMaxCurrent_ValueChanged(Object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            Arg.SetPreviousValue(PreviousItemID, "ElOpeMaxCurrent", ElOpeMaxCurrent.ToString());
            UpdatePropertyTab("ElOpeMaxCurrent", ElOpeMaxCurrent.ToString());
            GC.KeepAlive(this);
        }
        #endregion ElOpeMaxCurrent
        #region ElConstructionSection
        /// <summary>
        /// ElConstructionSection is stored but not sent to the property tab. The two checkbox
        /// handlers below also skip the tab.
        /// </summary>
        private void ValueBoxElConstructionSection_ValueChanged(Object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            Arg.SetPreviousValue(PreviousItemID, "ElConstructionSection", ElConstructionSection);
            GC.KeepAlive(this);
        }
        #endregion ElConstructionSection
        #region ElStartMethod
        private void ValueBoxElStartMethod_ValueChanged(Object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            Arg.SetPreviousValue(PreviousItemID, "ElStartMethod", ElStartMethod);
            UpdatePropertyTab("ElStartMethod", ElStartMethod);
        }
        #endregion ElStartMethod
        #region IsMoveWithElWire
        private void CheckBoxMoveWithWire_CheckedChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            // The stored key is "MoveWithWire", not the property name IsMoveWithElWire. Code that
            // reads the value back must use this exact string, and the bool is stored as its
            // ToString text.
            Arg.SetPreviousValue(PreviousItemID, "MoveWithWire", IsMoveWithElWire.ToString());
            GC.KeepAlive(this);
        }
        #endregion IsMoveWithElWire
        #region IsElWireAutoOffset
        private void CheckBoxIsAutoOffsetForElectricWire_CheckedChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            // The key here is "IsAutoOffsetForElectricWire", while the property is
            // IsElWireAutoOffset, so any lookup must match this literal.
            Arg.SetPreviousValue(PreviousItemID, "IsAutoOffsetForElectricWire", IsElWireAutoOffset.ToString());
            GC.KeepAlive(this);
        }
        #endregion IsElWireAutoOffset
        #endregion Property change event

        #region Light distribution class
        #region UniqueKey
        /// <summary>
        /// The light panel handlers fetch the parts item only to stop when none is found; the item
        /// itself is not used afterwards. Keys in this section start with "Lp_".
        /// </summary>
        private void lightPanel_UniqueKeyChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            // UniqueKey is stored as it is, while most numeric panel fields below are stored
            // through their ...String properties.
            Arg.SetPreviousValue(PreviousItemID, "Lp_Key", lightPanel.UniqueKey);
            GC.KeepAlive(this);
        }
        #endregion UniqueKey
        #region H_Name
        private void lightPanel_H_NameChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            Arg.SetPreviousValue(PreviousItemID, "Lp_H_Name", lightPanel.H_Name);
            GC.KeepAlive(this);
        }
        #endregion H_Name
        #region Name1
        private void lightPanel_Name1Changed(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            Arg.SetPreviousValue(PreviousItemID, "Lp_Name1", lightPanel.Name1);
            GC.KeepAlive(this);
        }
        #endregion Name1
        #region Flux1
        private void lightPanel_Flux1Changed(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            // Flux1String supplies the text form of the flux value, so Arg receives a string
            // rather than the panel's raw number.
            Arg.SetPreviousValue(PreviousItemID, "Lp_Flux1", lightPanel.Flux1String);
            GC.KeepAlive(this);
        }
        #endregion Flux1
        #region N1
        private void lightPanel_N1Changed(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            Arg.SetPreviousValue(PreviousItemID, "Lp_N1", lightPanel.N1String);
            GC.KeepAlive(this);
        }
        #endregion N1
        #region Maint
        private void lightPanel_MaintChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            Arg.SetPreviousValue(PreviousItemID, "Lp_Maint", lightPanel.MaintString);
            GC.KeepAlive(this);
        }
        #endregion Maint
        #region LampColor
        private void lightPanel_LampColorChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            Arg.SetPreviousValue(PreviousItemID, "Lp_Lamp_Color", lightPanel.LampColorString);
            GC.KeepAlive(this);
        }
        #endregion LampColor
        #region Wat
        private void lightPanel_WatChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            Arg.SetPreviousValue(PreviousItemID, "Lp_Wat", lightPanel.WatString);
            GC.KeepAlive(this);
        }
        #endregion Wat
        #region SunpoD
        private void lightPanel_SunpoDChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            Arg.SetPreviousValue(PreviousItemID, "Lp_Sunpo_D", lightPanel.SunpoDString);
            GC.KeepAlive(this);
        }
        #endregion SunpoD
        #region SunpoW
        private void lightPanel_SunpoWChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            Arg.SetPreviousValue(PreviousItemID, "Lp_Sunpo_W", lightPanel.SunpoWString);
            GC.KeepAlive(this);
        }
        #endregion SunpoW
        #region SunpoH
        private void lightPanel_SunpoHChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            Arg.SetPreviousValue(PreviousItemID, "Lp_Sunpo_H", lightPanel.SunpoHString);
            GC.KeepAlive(this);
        }
        #endregion SunpoH
        #region Maker
        private void lightPanel_MakerChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            Arg.SetPreviousValue(PreviousItemID, "Lp_Maker", lightPanel.Maker);
            GC.KeepAlive(this);
        }
        #endregion Maker
        #region ProtectData
        private void lightPanel_ProtectDataChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            // ProtectData is turned into text with ToString before it is stored, the same way the
            // checkbox values are.
            Arg.SetPreviousValue(PreviousItemID, "Lp_ProtectData", lightPanel.ProtectData.ToString());
            GC.KeepAlive(this);
        }
        #endregion ProtectData
        #region UtilFactor
        private void lightPanel_UtilFactorChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            // A null UtilFactor is stored as an empty string rather than skipped, so the
            // "Lp_UtilFactor" key is set even when the factor is cleared.
            if (lightPanel.UtilFactor != null)
            {
                Arg.SetPreviousValue(PreviousItemID, "Lp_UtilFactor", lightPanel.UtilFactor.ToString());
            }
            else
            {
                String val = "";
                Arg.SetPreviousValue(PreviousItemID, "Lp_UtilFactor", val);
            }
            GC.KeepAlive(this);
        }
        #endregion UtilFactor
        #region AttachmentAngle
        private void lightPanel_AttachmentAngleChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;
            // This key is "AttachmentAngle" without the "Lp_" prefix that the other light panel
            // keys use, so any lookup must use it as written.
            Arg.SetPreviousValue(PreviousItemID, "AttachmentAngle", lightPanel.AttachmentAngle.ToString());
            GC.KeepAlive(this);
        }
        #endregion AttachmentAngle
        #region EmergencyLighting
        /// <summary>
        /// Emergency lighting is spread over several keys: a count, one key per entry, and an
        /// illuminance key. For example, two entries with Illuminance 150 give
        /// "Lp_EmergencyLighting.Count"="2", "Lp_EmergencyLighting0", "Lp_EmergencyLighting1" and
        /// "Lp_EmergencyLighting.Illuminance"="150".
        /// </summary>
        private void lightPanel_EmergencyLightingChanged(object sender, EventArgs e)
        {
            if (Arg == null || Arg.DataChangeing) return;
            PartsItem item = GetPartsItem();
            if (item == null) return;

            if (lightPanel.AvailableEmergencyLighting)
            {
                var List = lightPanel.EmergencyLightingData;
                // index first holds the entry count that is stored under ".Count", then is reset
                // and reused as the running suffix for the entry keys.
                Int32 index = List.Count;
                Arg.SetPreviousValue(PreviousItemID, "Lp_EmergencyLighting.Count", index.ToString());
                index = 0;
                foreach (EmergencyLightingItem elitem in List)
                {
                    // The entry key is the prefix plus the number with no dot between them
                    // ("Lp_EmergencyLighting0"), unlike the ".Count" and ".Illuminance" keys. Each
                    // entry is stored as its ToString text.
                    Arg.SetPreviousValue(PreviousItemID, "Lp_EmergencyLighting" + index.ToString(), elitem.ToString());
                    index++;
                }
                String ItemID = "Lp_EmergencyLighting.Illuminance";
                // An illuminance of zero or less removes the key instead of storing it, so a
                // missing key means no positive illuminance was set.
                if (List.Illuminance > 0)
                {
                    Arg.SetPreviousValue(PreviousItemID, ItemID, List.Illuminance.ToString());
                }
                else
                {
                    Arg.RemovePreviousValue(PreviousItemID, ItemID);
                }
            }
            else
            {
                // The count "-1" marks that emergency lighting is not available. This branch
                // writes only the count; entry keys and the illuminance key from an earlier call
                // are left as they were.
                String val = "-1";
                Arg.SetPreviousValue(PreviousItemID, "Lp_EmergencyLighting.Count", val);
            }
            GC.KeepAlive(this);
        }
        #endregion EmergencyLighting
        #endregion Light distribution class

        #region DropItem
        /// <summary>
        /// A plain holder that pairs a Types value with the tree, tree item and TreeNode it refers
        /// to. It has no logic, and any field may be left null.
        /// </summary>
        public class DropItem
        {
            public Types ItemType;
            public SpotPartsTree Tree;
            public SpotPartsTreeItem TreeItem;
            public TreeNode Node;
        }
        #endregion DropItem

        #region Types
        /// <summary>
        /// The values are explicit, starting at 0. An unset Types field, such as a new DropItem's
        /// ItemType, defaults to None.
        /// </summary>
        public enum Types
        {
            None = 0,
            TreeDialog = 1,
            TreeTab = 2,
            TreeList = 3,
            TreeFolder = 4,
            TreeItem = 5,
            PartsFolder = 6,
        }
        #endregion Types

        #region ListPartsItem
        public class ListPartsItem
        {
            public String ID;
            public String Name;
            public PartsItem PartsItem;
            public Int32 PramIndex;

            /// <summary>
            /// Returns Name, or an empty string when Name is null, so callers never get null.
            /// </summary>
            public override String ToString()
            {
                return Name != null ? Name : "";
            }
            /// <summary>
            /// Builds a PartsID from the sheet id, the parts item's FolderID and this entry's ID.
            /// If the PartsItem field is null, the getter throws NullReferenceException.
            /// </summary>
            public PartsID PartsID
            {
                get
                {
                    String index = ID;
                    PartsItem item = PartsItem;
                    return new PartsID(PartsItem.SheetID, item.FolderID, index);
                }
            }
        }
        #endregion ListPartsItem

        #region Dispose
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            // The cleanup (DisposeRemovableControls) runs only on explicit disposal. The finally block ensures base
            // disposal still happens if the cleanup throws.
            if (disposing)
            {
                try
                {
                    DisposeRemovableControls();
                }
                finally
                {
                    // base.Dispose(true) runs after DisposeRemovableControls, so the removable
                    // controls are released before the base control's own disposal.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion Dispose
    }
    #endregion SpotPartsCtrlTree
}
