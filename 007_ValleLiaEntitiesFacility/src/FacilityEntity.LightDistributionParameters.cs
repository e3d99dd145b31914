/*
 * Maps named values onto a facility entity's luminaire light-distribution fields (the Lp_ members)
 * and its emergency-lighting illuminance-area display, lists the property IDs for those groups,
 * decides which of them are editable, and reads symbol subscript values back as strings.
 * SetParameter_LightDistributionData takes bare names such as "IlluminanceArea100A1".
 * GetPropertyIDs_LightDistributionData and GetPropertyState_LightDistributionData work with IDs
 * that carry a "LightDistributionData." or "EmergencyLighting." prefix. All three share
 * EmergencyLighting1LuxMode, which shifts the four illuminance levels (200, 100, 050, 025) onto
 * three stored tiers (Brightest, Middle, Darkest), so the same name can land in a different tier
 * depending on the mode. The symbol subscript reader turns per-index sizes and magnifications into
 * strings, using the current viewport for its per-view values.
 */
namespace ValleLia.Entities.Facility;

using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;

public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
{
    /// <summary>
    /// Writes one named value into the matching field or setter and returns true, or returns false
    /// when the name is unknown or not valid in the current mode. In the default mode, 200 goes to
    /// Brightest, 100 to Middle and 050 to Darkest, and 025 names are rejected. In 1-lux mode, 100
    /// goes to Brightest, 050 to Middle and 025 to Darkest, and 200 names are rejected. For
    /// example, "IlluminanceArea050B1" with 1-lux mode on calls set_EmergencyLightingMiddleText(3,
    /// value). The names checked here carry no group prefix.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool SetParameter_LightDistributionData(string name, string value)
    {
        // Color, pen width, manual flag and height are mode-independent settings of the
        // illuminance area, so they are accepted in both modes.
        if (name == "IlluminanceAreaColor")
        {
            // The value is parsed as a 16-bit integer, the same conversion used for the pattern
            // fields further down.
            EmergencyLightingRangeColor = StringConvert.ToInt16(value);
        }
        else if (name == "IlluminanceAreaPenWidth")
        {
            EmergencyLightingRangeWidth = StringConvert.ToInt16(value);
        }
        else if (name == "IlluminanceAreaManualed")
        {
            EmergencyLightingManualed = StringConvert.ToBoolean(value);
        }
        else if (name == "IlluminanceAreaHeight")
        {
            // The height is stored as the raw text, without any numeric parsing.
            EmergencyLightingHeightText = value;
        }
        else if (name == "IlluminanceAreaVisible200")
        {
            // In 1-lux mode there is no 200 level. Returning false leaves every field unchanged
            // and tells the caller the name was not applied.
            if (EmergencyLighting1LuxMode)
            {
                return false;
            }
            // Visibility is stored per viewport, so this only affects the viewport that is current
            // when the call is made.
            set_EmergencyLightingBrightestVisible(CurrentViewportID, StringConvert.ToBoolean(value));
        }
        else if (name == "IlluminanceArea200A1")
        {
            if (EmergencyLighting1LuxMode)
            {
                return false;
            }
            // The text setters take a slot number from 1 to 4, which pairs A1, Ad1, B1 and Bd1
            // with 1, 2, 3 and 4 in every level block below.
            set_EmergencyLightingBrightestText(1, value);
        }
        else if (name == "IlluminanceArea200Ad1")
        {
            if (EmergencyLighting1LuxMode)
            {
                return false;
            }
            set_EmergencyLightingBrightestText(2, value);
        }
        else if (name == "IlluminanceArea200B1")
        {
            if (EmergencyLighting1LuxMode)
            {
                return false;
            }
            set_EmergencyLightingBrightestText(3, value);
        }
        else if (name == "IlluminanceArea200Bd1")
        {
            if (EmergencyLighting1LuxMode)
            {
                return false;
            }
            set_EmergencyLightingBrightestText(4, value);
        }
        else if (name == "IlluminanceAreaPattern200")
        {
            if (EmergencyLighting1LuxMode)
            {
                return false;
            }
            // Each level has a single pattern value, held in the tier field picked by the same
            // mode rule as its visibility and texts.
            EmergencyLightingBrightestPattern = StringConvert.ToInt16(value);
        }
        else if (name == "IlluminanceAreaVisible100")
        {
            // The 100 level sits in the Brightest tier in 1-lux mode but in the Middle tier
            // otherwise. This is why the level names are not fixed aliases of the tier setters.
            if (EmergencyLighting1LuxMode)
            {
                set_EmergencyLightingBrightestVisible(CurrentViewportID, StringConvert.ToBoolean(value));
            }
            else
            {
                set_EmergencyLightingMiddleVisible(CurrentViewportID, StringConvert.ToBoolean(value));
            }
        }
        else if (name == "IlluminanceArea100A1")
        {
            if (EmergencyLighting1LuxMode)
            {
                set_EmergencyLightingBrightestText(1, value);
            }
            else
            {
                set_EmergencyLightingMiddleText(1, value);
            }
        }
        else if (name == "IlluminanceArea100Ad1")
        {
            if (EmergencyLighting1LuxMode)
            {
                set_EmergencyLightingBrightestText(2, value);
            }
            else
            {
                set_EmergencyLightingMiddleText(2, value);
            }
        }
        else if (name == "IlluminanceArea100B1")
        {
            if (EmergencyLighting1LuxMode)
            {
                set_EmergencyLightingBrightestText(3, value);
            }
            else
            {
                set_EmergencyLightingMiddleText(3, value);
            }
        }
        else if (name == "IlluminanceArea100Bd1")
        {
            if (EmergencyLighting1LuxMode)
            {
                set_EmergencyLightingBrightestText(4, value);
            }
            else
            {
                set_EmergencyLightingMiddleText(4, value);
            }
        }
        else if (name == "IlluminanceAreaPattern100")
        {
            if (EmergencyLighting1LuxMode)
            {
                EmergencyLightingBrightestPattern = StringConvert.ToInt16(value);
            }
            else
            {
                EmergencyLightingMiddlePattern = StringConvert.ToInt16(value);
            }
        }
        else if (name == "IlluminanceAreaVisible050")
        {
            // The 050 level moves down to the Darkest tier when 1-lux mode is off, because 200
            // then holds Brightest and 100 holds Middle.
            if (EmergencyLighting1LuxMode)
            {
                set_EmergencyLightingMiddleVisible(CurrentViewportID, StringConvert.ToBoolean(value));
            }
            else
            {
                set_EmergencyLightingDarkestVisible(CurrentViewportID, StringConvert.ToBoolean(value));
            }
        }
        else if (name == "IlluminanceArea050A1")
        {
            if (EmergencyLighting1LuxMode)
            {
                set_EmergencyLightingMiddleText(1, value);
            }
            else
            {
                set_EmergencyLightingDarkestText(1, value);
            }
        }
        else if (name == "IlluminanceArea050Ad1")
        {
            if (EmergencyLighting1LuxMode)
            {
                set_EmergencyLightingMiddleText(2, value);
            }
            else
            {
                set_EmergencyLightingDarkestText(2, value);
            }
        }
        else if (name == "IlluminanceArea050B1")
        {
            if (EmergencyLighting1LuxMode)
            {
                set_EmergencyLightingMiddleText(3, value);
            }
            else
            {
                set_EmergencyLightingDarkestText(3, value);
            }
        }
        else if (name == "IlluminanceArea050Bd1")
        {
            if (EmergencyLighting1LuxMode)
            {
                set_EmergencyLightingMiddleText(4, value);
            }
            else
            {
                set_EmergencyLightingDarkestText(4, value);
            }
        }
        else if (name == "IlluminanceAreaPattern050")
        {
            if (EmergencyLighting1LuxMode)
            {
                EmergencyLightingMiddlePattern = StringConvert.ToInt16(value);
            }
            else
            {
                EmergencyLightingDarkestPattern = StringConvert.ToInt16(value);
            }
        }
        else if (name == "IlluminanceAreaVisible025")
        {
            // The 025 level exists only in 1-lux mode. In that mode it fills the Darkest tier,
            // taking the place that 050 holds in the default mode.
            if (!EmergencyLighting1LuxMode)
            {
                return false;
            }
            set_EmergencyLightingDarkestVisible(CurrentViewportID, StringConvert.ToBoolean(value));
        }
        else if (name == "IlluminanceArea025A1")
        {
            if (!EmergencyLighting1LuxMode)
            {
                return false;
            }
            set_EmergencyLightingDarkestText(1, value);
        }
        else if (name == "IlluminanceArea025Ad1")
        {
            if (!EmergencyLighting1LuxMode)
            {
                return false;
            }
            set_EmergencyLightingDarkestText(2, value);
        }
        else if (name == "IlluminanceArea025B1")
        {
            if (!EmergencyLighting1LuxMode)
            {
                return false;
            }
            set_EmergencyLightingDarkestText(3, value);
        }
        else if (name == "IlluminanceArea025Bd1")
        {
            if (!EmergencyLighting1LuxMode)
            {
                return false;
            }
            set_EmergencyLightingDarkestText(4, value);
        }
        else if (name == "IlluminanceAreaPattern025")
        {
            if (!EmergencyLighting1LuxMode)
            {
                return false;
            }
            EmergencyLightingDarkestPattern = StringConvert.ToInt16(value);
        }
        else if (name == "IlluminanceAreaPaint")
        {
            // The paint setting is parsed into the PaintFlags enum rather than an integer.
            EmergencyLightingRangePaint = StringConvert.ToEnum<PaintFlags>(value);
        }
        else if (name == "Lp_H_Name")
        {
            // The Lp_ fields are assigned directly. This setter does not check AggregateGroupKey,
            // GetLpKey or Lp_ProtectData; editability of these fields is reported only through
            // GetPropertyState_LightDistributionData.
            Lp_H_Name = value;
        }
        else if (name == "Lp_Name1")
        {
            Lp_Name1 = value;
        }
        else if (name == "Lp_All_Lmp_Flux1")
        {
            // Flux, maintenance factor, lamp color, wattage and the three dimension values are
            // parsed as doubles, while the lamp count is parsed as an Int32.
            Lp_All_Lmp_Flux1 = StringConvert.ToDouble(value);
        }
        else if (name == "Lp_All_Lmp_N1")
        {
            Lp_All_Lmp_N1 = StringConvert.ToInt32(value);
        }
        else if (name == "Lp_All_Maint")
        {
            Lp_All_Maint = StringConvert.ToDouble(value);
        }
        else if (name == "Lp_Lamp_Color")
        {
            Lp_Lamp_Color = StringConvert.ToDouble(value);
        }
        else if (name == "Lp_Wat")
        {
            Lp_Wat = StringConvert.ToDouble(value);
        }
        else if (name == "Lp_Sunpo_D")
        {
            Lp_Sunpo_D = StringConvert.ToDouble(value);
        }
        else if (name == "Lp_Sunpo_W")
        {
            Lp_Sunpo_W = StringConvert.ToDouble(value);
        }
        else if (name == "Lp_Sunpo_H")
        {
            Lp_Sunpo_H = StringConvert.ToDouble(value);
        }
        else if (name == "Lp_Maker_Name")
        {
            Lp_Maker_Name = value;
        }
        else
        {
            // Any name outside this list falls through to here, so the caller can tell an
            // unhandled name from a handled one.
            return false;
        }

        return true;
    }

    /// <summary>
    /// Appends the qualified property IDs for both groups to names, in display-list order. It
    /// mirrors the mode and slot rules of the setter, so an ID listed here matches a name the
    /// setter accepts in the same mode.
    /// </summary>
    protected void GetPropertyIDs_LightDistributionData(StringCollection names)
    {
        string typeName = "Luminaire";
        // The light-distribution group is listed only for entities whose AggregateGroupKey equals
        // "Luminaire". Other entities get no Lp_ IDs from this method.
        if (AggregateGroupKey == typeName)
        {
            names.Add("LightDistributionData.Lp_H_Name");
            names.Add("LightDistributionData.Lp_Name1");
            names.Add("LightDistributionData.Lp_All_Lmp_Flux1");
            names.Add("LightDistributionData.Lp_All_Lmp_N1");
            names.Add("LightDistributionData.Lp_All_Maint");
            names.Add("LightDistributionData.Lp_Lamp_Color");
            names.Add("LightDistributionData.Lp_Wat");
            // This reduces to "not protected, or the value is non-zero". So protected data hides
            // only dimensions that are zero. For example, with protection on, D = 0 and W = 300, D
            // is left out and W is listed.
            if (!Lp_ProtectData || (Lp_ProtectData && Lp_Sunpo_D != 0))
            {
                names.Add("LightDistributionData.Lp_Sunpo_D");
            }
            if (!Lp_ProtectData || (Lp_ProtectData && Lp_Sunpo_W != 0))
            {
                names.Add("LightDistributionData.Lp_Sunpo_W");
            }
            if (!Lp_ProtectData || (Lp_ProtectData && Lp_Sunpo_H != 0))
            {
                names.Add("LightDistributionData.Lp_Sunpo_H");
            }
            names.Add("LightDistributionData.Lp_Maker_Name");
        }

        // The emergency-lighting group is listed whenever GetFullEmergencyLightingItemList returns
        // a non-null result. GetPropertyState tests IsEmergencyLighting for the same IDs instead.
        if (GetFullEmergencyLightingItemList() != null)
        {
            // These four IDs are listed in both modes, matching the setter, which accepts them
            // regardless of EmergencyLighting1LuxMode.
            names.Add("EmergencyLighting.IlluminanceAreaColor");
            names.Add("EmergencyLighting.IlluminanceAreaPenWidth");
            names.Add("EmergencyLighting.IlluminanceAreaManualed");
            names.Add("EmergencyLighting.IlluminanceAreaHeight");

            // The 200 block appears only outside 1-lux mode, and the 025 block below only inside
            // it. So exactly three level blocks are listed in either mode.
            if (!EmergencyLighting1LuxMode)
            {
                names.Add("EmergencyLighting.IlluminanceAreaVisible200");
                names.Add("EmergencyLighting.IlluminanceArea200A1");
                // Within each level, the A1 text is always listed, while Ad1, B1 and Bd1 appear
                // only when their visibility flags are set. The same three flags gate every level
                // block.
                if (EmergencyLightingAd1Visible)
                {
                    names.Add("EmergencyLighting.IlluminanceArea200Ad1");
                }
                if (EmergencyLightingB1Visible)
                {
                    names.Add("EmergencyLighting.IlluminanceArea200B1");
                }
                if (EmergencyLightingBd1Visible)
                {
                    names.Add("EmergencyLighting.IlluminanceArea200Bd1");
                }
                names.Add("EmergencyLighting.IlluminanceAreaPattern200");
            }

            names.Add("EmergencyLighting.IlluminanceAreaVisible100");
            names.Add("EmergencyLighting.IlluminanceArea100A1");
            if (EmergencyLightingAd1Visible)
            {
                names.Add("EmergencyLighting.IlluminanceArea100Ad1");
            }
            if (EmergencyLightingB1Visible)
            {
                names.Add("EmergencyLighting.IlluminanceArea100B1");
            }
            if (EmergencyLightingBd1Visible)
            {
                names.Add("EmergencyLighting.IlluminanceArea100Bd1");
            }
            names.Add("EmergencyLighting.IlluminanceAreaPattern100");

            names.Add("EmergencyLighting.IlluminanceAreaVisible050");
            names.Add("EmergencyLighting.IlluminanceArea050A1");
            if (EmergencyLightingAd1Visible)
            {
                names.Add("EmergencyLighting.IlluminanceArea050Ad1");
            }
            if (EmergencyLightingB1Visible)
            {
                names.Add("EmergencyLighting.IlluminanceArea050B1");
            }
            if (EmergencyLightingBd1Visible)
            {
                names.Add("EmergencyLighting.IlluminanceArea050Bd1");
            }
            names.Add("EmergencyLighting.IlluminanceAreaPattern050");

            if (EmergencyLighting1LuxMode)
            {
                names.Add("EmergencyLighting.IlluminanceAreaVisible025");
                names.Add("EmergencyLighting.IlluminanceArea025A1");
                if (EmergencyLightingAd1Visible)
                {
                    names.Add("EmergencyLighting.IlluminanceArea025Ad1");
                }
                if (EmergencyLightingB1Visible)
                {
                    names.Add("EmergencyLighting.IlluminanceArea025B1");
                }
                if (EmergencyLightingBd1Visible)
                {
                    names.Add("EmergencyLighting.IlluminanceArea025Bd1");
                }
                names.Add("EmergencyLighting.IlluminanceAreaPattern025");
            }

            // The paint ID is listed last and in both modes.
            names.Add("EmergencyLighting.IlluminanceAreaPaint");
        }
        // GC.KeepAlive keeps this object reachable until the list has been filled, so it cannot be
        // collected while its members are still in use.
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Returns Normal or ReadOnly for one qualified property ID. Any ID that matches no branch
    /// keeps the initial Normal. This includes every EmergencyLighting ID when IsEmergencyLighting
    /// is false, and level IDs outside their mode or with their slot flag off.
    /// </summary>
    protected PropertyState GetPropertyState_LightDistributionData(string propertyID)
    {
        PropertyState state = PropertyState.Normal;
        string value = null;

        if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceAreaColor")
        {
            // Color, pen width and the manual flag are always editable for emergency lighting,
            // because they are inputs rather than computed results.
            state = PropertyState.Normal;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceAreaPenWidth")
        {
            state = PropertyState.Normal;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceAreaManualed")
        {
            state = PropertyState.Normal;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceAreaHeight")
        {
            // Height and all level texts are editable only when EmergencyLightingManualed is true.
            // Otherwise they are shown read-only, so turning the manual flag on unlocks them all
            // at once.
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea200A1" && !EmergencyLighting1LuxMode)
        {
            // Each text branch repeats the mode and slot-flag tests used in GetPropertyIDs. An ID
            // for a hidden slot therefore misses every branch and gets the default Normal.
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea200Ad1" && !EmergencyLighting1LuxMode && EmergencyLightingAd1Visible)
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea200B1" && !EmergencyLighting1LuxMode && EmergencyLightingB1Visible)
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea200Bd1" && !EmergencyLighting1LuxMode && EmergencyLightingBd1Visible)
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea100A1")
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea100Ad1" && EmergencyLightingAd1Visible)
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea100B1" && EmergencyLightingB1Visible)
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea100Bd1" && EmergencyLightingBd1Visible)
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea050A1")
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea050Ad1" && EmergencyLightingAd1Visible)
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea050B1" && EmergencyLightingB1Visible)
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea050Bd1" && EmergencyLightingBd1Visible)
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea025A1" && EmergencyLighting1LuxMode)
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea025Ad1" && EmergencyLighting1LuxMode && EmergencyLightingAd1Visible)
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea025B1" && EmergencyLighting1LuxMode && EmergencyLightingB1Visible)
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceArea025Bd1" && EmergencyLighting1LuxMode && EmergencyLightingBd1Visible)
        {
            state = EmergencyLightingManualed ? PropertyState.Normal : PropertyState.ReadOnly;
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceAreaVisible200" && !EmergencyLighting1LuxMode)
        {
            // Starting from an empty string means that if GetParameter leaves value unchanged, the
            // level counts as empty.
            value = "";
            GetParameter("IlluminanceArea200", ref value);
            // Visibility and pattern are read-only only when the level has no value and the area
            // is not manual. For example, an empty "IlluminanceArea200" with Manualed false gives
            // ReadOnly, and the same empty value with Manualed true gives Normal.
            if (string.IsNullOrEmpty(value) && !EmergencyLightingManualed)
            {
                state = PropertyState.ReadOnly;
            }
            else
            {
                state = PropertyState.Normal;
            }
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceAreaPattern200" && !EmergencyLighting1LuxMode)
        {
            value = "";
            GetParameter("IlluminanceArea200", ref value);
            if (string.IsNullOrEmpty(value) && !EmergencyLightingManualed)
            {
                state = PropertyState.ReadOnly;
            }
            else
            {
                state = PropertyState.Normal;
            }
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceAreaVisible100")
        {
            // The 100 and 050 visibility and pattern checks carry no mode condition, since those
            // levels are shown in both modes. Only the tier behind them changes.
            value = "";
            GetParameter("IlluminanceArea100", ref value);
            if (string.IsNullOrEmpty(value) && !EmergencyLightingManualed)
            {
                state = PropertyState.ReadOnly;
            }
            else
            {
                state = PropertyState.Normal;
            }
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceAreaPattern100")
        {
            value = "";
            GetParameter("IlluminanceArea100", ref value);
            if (string.IsNullOrEmpty(value) && !EmergencyLightingManualed)
            {
                state = PropertyState.ReadOnly;
            }
            else
            {
                state = PropertyState.Normal;
            }
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceAreaVisible050")
        {
            value = "";
            GetParameter("IlluminanceArea050", ref value);
            if (string.IsNullOrEmpty(value) && !EmergencyLightingManualed)
            {
                state = PropertyState.ReadOnly;
            }
            else
            {
                state = PropertyState.Normal;
            }
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceAreaPattern050")
        {
            value = "";
            GetParameter("IlluminanceArea050", ref value);
            if (string.IsNullOrEmpty(value) && !EmergencyLightingManualed)
            {
                state = PropertyState.ReadOnly;
            }
            else
            {
                state = PropertyState.Normal;
            }
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceAreaVisible025" && EmergencyLighting1LuxMode)
        {
            // The 025 visibility and pattern IDs are evaluated only in 1-lux mode, matching the
            // only mode in which they are listed.
            value = "";
            GetParameter("IlluminanceArea025", ref value);
            if (string.IsNullOrEmpty(value) && !EmergencyLightingManualed)
            {
                state = PropertyState.ReadOnly;
            }
            else
            {
                state = PropertyState.Normal;
            }
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceAreaPattern025" && EmergencyLighting1LuxMode)
        {
            value = "";
            GetParameter("IlluminanceArea025", ref value);
            if (string.IsNullOrEmpty(value) && !EmergencyLightingManualed)
            {
                state = PropertyState.ReadOnly;
            }
            else
            {
                state = PropertyState.Normal;
            }
        }
        else if (IsEmergencyLighting && propertyID == "EmergencyLighting.IlluminanceAreaPaint")
        {
            // Paint stays editable for emergency lighting whatever the manual flag or level
            // values.
            state = PropertyState.Normal;
        }
        else if ( propertyID == "LightDistributionData.Lp_H_Name" || propertyID == "LightDistributionData.Lp_Name1" ||
                    propertyID == "LightDistributionData.Lp_All_Lmp_Flux1" || propertyID == "LightDistributionData.Lp_All_Lmp_N1" ||
                    propertyID == "LightDistributionData.Lp_All_Maint" || propertyID == "LightDistributionData.Lp_Lamp_Color" ||
                    propertyID == "LightDistributionData.Lp_Wat" ||
                    propertyID == "LightDistributionData.Lp_Sunpo_D" || propertyID == "LightDistributionData.Lp_Sunpo_W" || 
                    propertyID == "LightDistributionData.Lp_Sunpo_H" || propertyID == "LightDistributionData.Lp_Maker_Name")
        {
            // The Lp_ IDs are checked without IsEmergencyLighting. Non-luminaire entities get
            // Normal. A luminaire with no key from GetLpKey is read-only. A luminaire with a key
            // is read-only only while Lp_ProtectData is set.
            string typeName = "Luminaire";
            if (AggregateGroupKey != typeName)
            {
                state = PropertyState.Normal;
            }
            else
            {
                if (string.IsNullOrEmpty(GetLpKey()))
                {
                    state = PropertyState.ReadOnly;
                }
                else
                {
                    state = Lp_ProtectData ? PropertyState.ReadOnly : PropertyState.Normal;
                }
            }
        }

        return state;
    }

    /// <summary>
    /// Reads one symbol subscript value as a string into value and returns true, or returns false
    /// for an unknown name. Names numbered 1 to 6 map to zero-based indices 0 to 5. Sizes come from
    /// GetSymbolSubscriptViewSize, and magnifications come from the current viewport.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool GetParameter_SymbolSubScript(string name, ref string value)
    {
        if (name == "SymbolSubScriptScaleModePaper")
        {
            // The paper mode and standard scale are formatted with ToString and are not tied to
            // any subscript index.
            value = SymbolSubscriptPaperMode.ToString();
        }
        else if (name == "SymbolSubScriptStandardScale")
        {
            value = SymbolSubscriptStandardScale.ToString();
        }
        else if (name == "SymbolSubScript1")
        {
            value = get_SymbolSubScriptText(0);
        }
        else if (name == "SymbolSubScriptSize1")
        {
            // The size is reported in view units for the current viewport rather than as the
            // stored raw size.
            value = GetSymbolSubscriptViewSize(0).ToString();
        }
        else if (name == "SymbolSubScriptMagnification1")
        {
            // The stored magnification is a factor and is reported as a percentage. For example,
            // 1.5 for index 0 in the current viewport becomes "150".
            value = (get_SymbolSubScriptMagnification(0, CurrentViewportID) * 100).ToString();
        }
        else if (name == "SymbolSubScript2")
        {
            value = get_SymbolSubScriptText(1);
        }
        else if (name == "SymbolSubScriptSize2")
        {
            value = GetSymbolSubscriptViewSize(1).ToString();
        }
        else if (name == "SymbolSubScriptMagnification2")
        {
            value = (get_SymbolSubScriptMagnification(1, CurrentViewportID) * 100).ToString();
        }
        else if (name == "SymbolSubScript3")
        {
            value = get_SymbolSubScriptText(2);
        }
        else if (name == "SymbolSubScriptSize3")
        {
            value = GetSymbolSubscriptViewSize(2).ToString();
        }
        else if (name == "SymbolSubScriptMagnification3")
        {
            value = (get_SymbolSubScriptMagnification(2, CurrentViewportID) * 100).ToString();
        }
        else if (name == "SymbolSubScript4")
        {
            value = get_SymbolSubScriptText(3);
        }
        else if (name == "SymbolSubScriptSize4")
        {
            value = GetSymbolSubscriptViewSize(3).ToString();
        }
        else if (name == "SymbolSubScriptMagnification4")
        {
            value = (get_SymbolSubScriptMagnification(3, CurrentViewportID) * 100).ToString();
        }
        else if (name == "SymbolSubScript5")
        {
            value = get_SymbolSubScriptText(4);
        }
        else if (name == "SymbolSubScriptSize5")
        {
            value = GetSymbolSubscriptViewSize(4).ToString();
        }
        else if (name == "SymbolSubScriptMagnification5")
        {
            value = (get_SymbolSubScriptMagnification(4, CurrentViewportID) * 100).ToString();
        }
        else if (name == "SymbolSubScript6")
        {
            value = get_SymbolSubScriptText(5);
        }
        else if (name == "SymbolSubScriptSize6")
        {
            value = GetSymbolSubscriptViewSize(5).ToString();
        }
        else if (name == "SymbolSubScriptMagnification6")
        {
            value = (get_SymbolSubScriptMagnification(5, CurrentViewportID) * 100).ToString();
        }
        else
        {
            // On the unknown-name path, value is left as the caller passed it.
            GC.KeepAlive(this);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Converts the subscript's stored size for the current viewport into a view size using
    /// GetSymbolSubscriptToViewSize. It then multiplies the result by the StandardScale of the
    /// subscript's primitive, when one exists and that scale is non-zero.
    /// </summary>
    protected double GetSymbolSubscriptViewSize(int index)
    {
        double magnification = 0;
        // Without a primitive, magnification stays 0, and the unscaled view size is returned.
        if (get_SymbolSubScriptPrimitive(index) != null)
        {
            magnification = get_SymbolSubScriptPrimitive(index).StandardScale;
        }
        var result = GetSymbolSubscriptToViewSize(get_SymbolSubScriptSize(index, CurrentViewportID), CurrentViewport);
    // A zero scale is skipped rather than applied, so a missing or zero StandardScale leaves the
    // size unchanged instead of returning 0. For example, a view size of 2.5 with StandardScale 2
    // gives 5, and with StandardScale 0 it stays 2.5.
    if (magnification != 0) {
      result *= magnification;
    }
    return result;
  }
}
