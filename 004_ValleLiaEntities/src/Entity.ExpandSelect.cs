/*
 * Decides whether an entity matches a set of expand-selection criteria, and supplies the
 * per-entity values those criteria are compared against. IsExpandSelect walks the enabled filters
 * of an ExpandSelectInfo in a fixed order and returns false at the first mismatch, so the result
 * is true only when every filter it checks passes. The comparison values come from the virtual
 * GetExpSel* methods. The base versions read entity parameters through GetParameter, fall back to
 * the entity's layer when a pen or CG value is zero, or return fixed defaults (null, -1, 0,
 * uint.MaxValue) that derived entity types can override. IsDraw and CanSelectAll combine floor,
 * clipping and layer checks against a drawing surface, with IsDrawFloor resolving floor
 * visibility, including for external references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Calc = ValleLia.Math.Calc;

namespace ValleLia.Entities;

public abstract partial class Entity : DbEntity
{
    /// <summary>
    /// Applies each filter only when its Enable flag is set, so a disabled filter imposes no
    /// condition and an info with every flag off accepts the entity. Filters are checked one after
    /// another and the first mismatch returns false. Group and item share KeyItem, and only one
    /// text-size mode is applied. The MarshalAs attribute marshals the bool result as a single byte
    /// when it crosses into unmanaged code.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool IsExpandSelect(ExpandSelectInfo info)
    {
        // GetExpSelViewportName yields an empty string for entities that do not implement
        // IPrivateViewport. The GC.KeepAlive calls before returns keep this object reachable up to
        // that point and do not affect the result.
        if (info.EnableViewportName && info.ViewportName != GetExpSelViewportName())
        {
            GC.KeepAlive(this);
            return false;
        }
        // Passes when any of the entity's shared viewport names equals any name in
        // info.SharedViewportNames. A null or empty array on either side rejects the entity.
        // Example: entity {"A","B"} and info {"B"} match at i = 1.
        if (info.EnableSharedViewportNames)
        {
            string[] array = GetExpSelSharedViewportNames();
            if (array == null || array.Length == 0)
            {
                return false;
            }
            string[] infoNames = info.SharedViewportNames;
            if (infoNames == null || infoNames.Length == 0)
            {
                return false;
            }
            bool found = false;
            // The !found term stops the outer loop once a match is seen, and the break only leaves
            // the inner loop.
            for (int i = 0; i < array.Length && !found; i++)
            {
                string text = array[i];
                string[] sharedViewportNames = info.SharedViewportNames;
                for (int nameIndex = 0; nameIndex < sharedViewportNames.Length; nameIndex++)
                {
                    string sharedName = sharedViewportNames[nameIndex];
                    if (text == sharedName)
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        if (info.EnableLayer)
        {
            // Both the external reference ID and the layer ID must agree, so the same layer ID
            // coming from a different external reference does not match.
            if (info.ExternalID != ExternalID || info.LayerID != LayerID)
            {
                return false;
            }
        }
        // GetExpSelPenColor replaces a zero entity colour with the layer's pen colour and reports
        // this through isByLayer. With IsDistinctionByLayer, an entity with explicit colour 3 and
        // one inheriting 3 from its layer are treated as different.
        if (info.EnableColor)
        {
            short keyColor = info.Color;
            bool isByLayer = false;
            if (keyColor != GetExpSelPenColor(ref isByLayer))
            {
                return false;
            }
            if (info.IsDistinctionByLayer && info.IsByLayerColor != isByLayer)
            {
                return false;
            }
        }
        if (info.EnablePattern)
        {
            bool isByLayer = false;
            // Patterns that CustomPatterns reports as custom also require the same ExternalID.
            // Apart from that, both branches compare the resolved pattern and its by-layer origin
            // in the same way.
            if (CustomPatterns.IsCustomPattern(info.Pattern))
            {
                if (info.ExternalID != ExternalID)
                {
                    return false;
                }
                short pattern = info.Pattern;
                if (pattern != GetExpSelPenPattern(ref isByLayer))
                {
                    return false;
                }
                if (info.IsDistinctionByLayer && info.IsByLayerPattern != isByLayer)
                {
                    return false;
                }
            }
            else
            {
                short pattern2 = info.Pattern;
                if (pattern2 != GetExpSelPenPattern(ref isByLayer))
                {
                    return false;
                }
                if (info.IsDistinctionByLayer && info.IsByLayerPattern != isByLayer)
                {
                    return false;
                }
            }
        }
        // Uses the same scheme as colour: the resolved width must equal the key, and optionally
        // the by-layer origin must match too.
        if (info.EnableWidth)
        {
            short width = info.Width;
            bool isByLayer2 = false;
            if (width != GetExpSelPenWidth(ref isByLayer2))
            {
                return false;
            }
            if (info.IsDistinctionByLayer && info.IsByLayerWidth != isByLayer2)
            {
                return false;
            }
        }
        // The entity's resolved pen colour index must be one of info.NearColors. A null list
        // rejects every entity.
        if (info.EnableNearColor)
        {
            if (info.NearColors == null)
            {
                return false;
            }
            bool isByLayer = false;
            if (!info.NearColors.Contains(GetExpSelPenColor(ref isByLayer)))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (info.IsDistinctionByLayer && info.IsByLayerColor != isByLayer)
            {
                return false;
            }
        }
        if (info.EnableCGColor)
        {
            uint cGColor = info.CGColor;
            bool isByLayer = false;
            if (cGColor != GetExpSelCGColor(ref isByLayer))
            {
                return false;
            }
            if (info.IsDistinctionByLayer && info.IsByLayerCGColor != isByLayer)
            {
                return false;
            }
        }
        // Converts the entity's resolved CG colour to CIE Lab and takes the Euclidean distance to
        // the base Lab value. A distance of 200 or more rejects the entity. Example: entity Lab
        // (50,0,0) against base (50,120,160) gives sqrt(0+14400+25600) = 200, which is rejected
        // because the bound is strict.
        if (info.EnableNearCGColor)
        {
            bool isByLayer3 = false;
            uint expSelCGColor = GetExpSelCGColor(ref isByLayer3);
            // The uint is reinterpreted as an ARGB int. Only R, G and B feed the Lab conversion,
            // so alpha has no effect.
            Color color = Color.FromArgb((int)expSelCGColor);
            short red = color.R;
            short green = color.G;
            short blue = color.B;
            double LStar = 0.0;
            double aStar = 0.0;
            double bStar = 0.0;
            Colors.ToLab(red, green, blue, ref LStar, ref aStar, ref bStar);
            double colorDistance = System.Math.Pow(LStar - info.NearBaseCGColor_L, 2.0) + System.Math.Pow(aStar - info.NearBaseCGColor_a, 2.0) + System.Math.Pow(bStar - info.NearBaseCGColor_b, 2.0);
            colorDistance = System.Math.Sqrt(colorDistance);
            if (colorDistance >= 200.0)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (info.IsDistinctionByLayer && info.IsByLayerCGColor != isByLayer3)
            {
                return false;
            }
        }
        if (info.EnableEntityType)
        {
            // When EnabledSelectModule is set, the comparison uses TargetEntityType instead of
            // EntityType. Different type strings still match if both are found in
            // Application.EntityInfos with the same Category and Name. A null lookup on either
            // side rejects the entity.
            string entityType = (info.EnabledSelectModule ? base.TargetEntityType : EntityType);
            if (info.EntityType != entityType)
            {
                string entityType2 = info.EntityType;
                EntityInfo entityInfo = Application.EntityInfos[entityType2];
                EntityInfo entityInfo2 = Application.EntityInfos[entityType];
                if (entityInfo == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (entityInfo2 == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (entityInfo.Category != entityInfo2.Category || entityInfo.Name != entityInfo2.Name)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
        }
        // The room list comes from GetDependOnZoneList with the "___ROOM___" key. When the out
        // flag is set, a null list becomes empty and the literal "未設定" entry is appended, so such
        // an entity can match a RoomNameList containing that entry. A null list without the flag
        // rejects the entity.
        if (info.EnableRoom)
        {
            bool noneContinue5 = false;
            List<string> list = GetDependOnZoneList("___ROOM___", true, ref noneContinue5);
            if (list == null)
            {
                if (!noneContinue5)
                {
                    return false;
                }
                list = new List<string>();
            }
            if (noneContinue5)
            {
                list.Add("未設定");
            }
            bool roomMatch = false;
            foreach (string item in list)
            {
                // The conditional never resets roomMatch once it is true, so the loop computes
                // "any name is in RoomNameList" without breaking early.
                roomMatch = (info.RoomNameList.Contains(item) ? true : roomMatch);
            }
            if (!roomMatch)
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        if (info.EnableZone)
        {
            bool noneContinue4 = false;
            // Works like the room filter, but the zone type comes from info.ZoneType and the names
            // are checked against ZoneValueList.
            List<string> zones = GetDependOnZoneList(info.ZoneType, true, ref noneContinue4);
            if (zones == null)
            {
                if (!noneContinue4)
                {
                    return false;
                }
                zones = new List<string>();
            }
            if (noneContinue4)
            {
                zones.Add("未設定");
            }
            bool zoneMatch = false;
            foreach (string item2 in zones)
            {
                zoneMatch = (info.ZoneValueList.Contains(item2) ? true : zoneMatch);
            }
            if (!zoneMatch)
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        if (info.EnableEntityTree)
        {
            List<string> folderPath;
            // External entities are looked up in the parent database's document by their external
            // ID and entity ID. Local entities are looked up in their own document with external
            // ID 0. A null or empty folder path then rejects the entity.
            if (ExternalID != 0)
            {
                folderPath = base.Database.ParentDatabase.Document.GetEntityTreeFolderPathByEntityID((int)ExternalID, (int)base.ID);
            }
            else
            {
                folderPath = base.Database.Document.GetEntityTreeFolderPathByEntityID(0, (int)base.ID) ?? new List<string>();
            }
            if (folderPath == null || folderPath.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            bool folderMatch = false;
            foreach (string item3 in folderPath)
            {
                // Passes if any folder on the entity's tree path appears in EntityTreeNameList.
                folderMatch = (info.EntityTreeNameList.Contains(item3) ? true : folderMatch);
            }
            if (!folderMatch)
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        if (info.EnableCustomProperty)
        {
            // For parameters with the "CustomProperty_" prefix, the property setting for that
            // category key and property name must also cover this EntityType. Then the parameter
            // value must equal CustomPropertyValue exactly, and a parameter that GetParameter
            // cannot read rejects the entity.
            if (info.CustomPropertyParameter.StartsWith("CustomProperty_"))
            {
                string categoryKey = CustomPropertySetting.ToCategoryKey(info.CustomPropertyParameter);
                string propertyName = CustomPropertySetting.ToPropertyName(info.CustomPropertyParameter);
                if (!base.CustomPropertySettings.ContainsEntityType(categoryKey, propertyName, EntityType))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            string parameter = null;
            if (GetParameter(info.CustomPropertyParameter, ref parameter))
            {
                if (parameter != info.CustomPropertyValue)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        if (info.EnableTextSize || info.EnableTextSizeUp || info.EnableTextSizeDown)
        {
            // The key type and this entity must both be, or both not be, one of the two measure
            // types. The scale must always match exactly. For size, EnableTextSize needs equality,
            // Up accepts sizes at or above the key, and Down accepts sizes at or below it.
            // Example: key 2.5 and entity 3.0 pass Up and fail Down.
            int keyIsMeasure = ((info.EntityType == "General.Measure.Measure" || info.EntityType == "General.AngleMeasure.AngleMeasure") ? 1 : 0);
            int isMeasure = ((EntityType == "General.Measure.Measure" || EntityType == "General.AngleMeasure.AngleMeasure") ? 1 : 0);
            if (keyIsMeasure != isMeasure)
            {
                GC.KeepAlive(this);
                return false;
            }
            double expSelTextScale = GetExpSelTextScale();
            double expSelTextSize = GetExpSelTextSize();
            if (info.EnableTextSize)
            {
                if (info.KeyTextScale != expSelTextScale || info.KeyTextSize != expSelTextSize)
                {
                    return false;
                }
            }
            else if (info.EnableTextSizeUp)
            {
                if (info.KeyTextScale != expSelTextScale || info.KeyTextSize > expSelTextSize)
                {
                    return false;
                }
            }
            else if (info.EnableTextSizeDown && (info.KeyTextScale != expSelTextScale || info.KeyTextSize < expSelTextSize))
            {
                return false;
            }
        }
        // Floor and height are compared as strings produced by GetExpSelFloor and GetExpSelHeight.
        if (info.EnableFloor && info.KeyFloor != GetExpSelFloor())
        {
            GC.KeepAlive(this);
            return false;
        }
        if (info.EnableHeight && info.KeyHeight != GetExpSelHeight())
        {
            GC.KeepAlive(this);
            return false;
        }
        // Group takes precedence over item, and both compare against info.KeyItem. Module entities
        // use the module variants, which build the text from ModuleType and pipe data.
        if (info.EnableGroup)
        {
            if (IsModule)
            {
                if (info.KeyItem != GetExpSelGroupOfModule())
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else if (info.KeyItem != GetExpSelGroup())
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        else if (info.EnableItem)
        {
            if (IsModule)
            {
                if (info.KeyItem != GetExpSelItemOfModule())
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else if (info.KeyItem != GetExpSelItem())
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        // Joins the subscript texts with single spaces, adding a separator only after non-empty
        // accumulated text. Example: {"A","B"} gives "A B", while {"","B"} gives "B". Entities
        // that do not implement ISymbolSubscript yield "".
        if (info.EnableSubscript)
        {
            ISymbolSubscript symbolSubscript = this as ISymbolSubscript;
            string text = "";
            if (symbolSubscript != null)
            {
                List<string> symbolSubscriptTexts = symbolSubscript.GetSymbolSubscriptTexts();
                for (int j = 0; j < symbolSubscriptTexts.Count; j++)
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        text += " ";
                    }
                    text += symbolSubscriptTexts[j];
                }
            }
            if (info.KeySubscript != text)
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        if (info.EnableItemThickness)
        {
            double keyItemThickness = info.KeyItemThickness;
            if (keyItemThickness != GetExpSelItemThickness())
            {
                return false;
            }
        }
        // Needs both the key and the entity's parent board info. They are compared by parent board
        // name, circuit number name and circuit type through IsEqual.
        if (info.EnableCircuitNumInfo)
        {
            if (info.KeyCircuitNumInfo == null)
            {
                return false;
            }
            ElectricCircuitNumberInfoEx elParentBoardInfo = GetElParentBoardInfo();
            if (elParentBoardInfo == null)
            {
                return false;
            }
            ElectricCircuitNumberInfoEx keyCircuitNumInfo = info.KeyCircuitNumInfo;
            if (!elParentBoardInfo.IsEqual(keyCircuitNumInfo.ParentBoardName, keyCircuitNumInfo.CircuitNumberName, keyCircuitNumInfo.CircuitType))
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        // Each of the three subscript filters rejects the entity when the key, the entity's board
        // info or the matching subscript is null, and otherwise compares them with Equals.
        if (info.EnableCircuitNumSubscript)
        {
            if (info.KeyCircuitNumSubscript == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            ElectricCircuitNumberInfoEx elParentBoardInfo2 = GetElParentBoardInfo();
            if (elParentBoardInfo2 == null)
            {
                return false;
            }
            if (elParentBoardInfo2.CircuitNumberSubScript == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!elParentBoardInfo2.CircuitNumberSubScript.Equals(info.KeyCircuitNumSubscript))
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        if (info.EnableCircuitNumSubscript2)
        {
            if (info.KeyCircuitNumSubscript2 == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            ElectricCircuitNumberInfoEx elParentBoardInfo3 = GetElParentBoardInfo();
            if (elParentBoardInfo3 == null)
            {
                return false;
            }
            if (elParentBoardInfo3.CircuitNumberSubScript2 == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!elParentBoardInfo3.CircuitNumberSubScript2.Equals(info.KeyCircuitNumSubscript2))
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        if (info.EnableCircuitNumSubscript3)
        {
            if (info.KeyCircuitNumSubscript3 == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            ElectricCircuitNumberInfoEx elParentBoardInfo4 = GetElParentBoardInfo();
            if (elParentBoardInfo4 == null)
            {
                return false;
            }
            if (elParentBoardInfo4.CircuitNumberSubScript3 == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!elParentBoardInfo4.CircuitNumberSubScript3.Equals(info.KeyCircuitNumSubscript3))
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        // A null or empty key rejects every entity before any comparison is made.
        if (info.EnableBlinkPartition)
        {
            if (string.IsNullOrEmpty(info.KeyBlinkPartition))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (info.KeyBlinkPartition != GetExpSelBlinkPartition())
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        if (info.EnableItemSize && info.KeyItemSize != GetExpSelItemSize())
        {
            GC.KeepAlive(this);
            return false;
        }
        if (info.EnableItemPurposeKind && info.KeyItemPurposeKind != GetExpSelItemPurposeKind())
        {
            GC.KeepAlive(this);
            return false;
        }
        if (info.EnableItemPurposeGroupName && info.KeyItemPurposeGroupName != GetExpSelItemPurposeGroupName())
        {
            GC.KeepAlive(this);
            return false;
        }
        if (info.EnableItemPurposeName && info.KeyItemPurposeName != GetExpSelItemPurposeName())
        {
            GC.KeepAlive(this);
            return false;
        }
        if (info.EnableZoneCategory && info.ZoneCategory != GetExpSelZoneCategory())
        {
            GC.KeepAlive(this);
            return false;
        }
        if (info.EnableZoneName && info.ZoneName != GetExpSelZoneName())
        {
            GC.KeepAlive(this);
            return false;
        }
        // Requires the same ExternalID. The base GetExpSelArticleMarkMaterial returns
        // uint.MaxValue.
        if (info.EnableArticleMarkMaterial)
        {
            if (info.ExternalID != ExternalID || info.KeyArticleMarkMaterial != GetExpSelArticleMarkMaterial())
            {
                return false;
            }
        }
        // Requires the same ExternalID, a non-null key and a non-null entity detail, and then
        // compares the two details with Equals.
        if (info.EnableArticleMark)
        {
            if (info.ExternalID != ExternalID)
            {
                return false;
            }
            if (info.KeyArticleMarkDetail == null)
            {
                return false;
            }
            ArticleMarkDetail articleMarkDetail = GetExpSelArticleMark();
            if (articleMarkDetail == null)
            {
                return false;
            }
            if (!articleMarkDetail.Equals(info.KeyArticleMarkDetail))
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        if (info.EnableConstruct && (info.ExternalID != ExternalID || info.KeyConstruct != GetExpSelConstruct()))
        {
            return false;
        }
        if (info.EnableElCableWiringMaterialGroup && info.KeyElCableWiringMaterialGroupName != GetExpSelElCableWiringMaterialGroupName())
        {
            GC.KeepAlive(this);
            return false;
        }
        // A key ID of 0 rejects every entity. Otherwise the ExternalID and the wiring material ID
        // must both match.
        if (info.EnableElCableWiringMaterial)
        {
            if (info.KeyElCableWiringMaterialID == 0)
            {
                return false;
            }
            if (info.ExternalID != ExternalID || info.KeyElCableWiringMaterialID != GetExpSelElCableWiringMaterialID())
            {
                return false;
            }
        }
        if (info.EnableFireCompartmentType && info.KeyFireCompartmentType != GetExpSelFireCompartmentType())
        {
            GC.KeepAlive(this);
            return false;
        }
        if (info.EnableFireCompartmentArea && info.KeyFireCompartmentArea != GetExpSelFireCompartmentArea())
        {
            GC.KeepAlive(this);
            return false;
        }
        if (info.EnableFireProof)
        {
            // A key of "No" rejects every entity. Otherwise the key is compared with the string
            // form of the entity's FireProof value.
            if (info.KeyFireProof == "No")
            {
                GC.KeepAlive(this);
                return false;
            }
            if (info.KeyFireProof != GetExpSelFireProof())
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        if (info.EnableArchitectureInfoMaterialName && info.KeyArchitectureInfoMaterialName != GetExpSelArchitectureInfoMaterialName())
        {
            GC.KeepAlive(this);
            return false;
        }
        if (info.EnableFireCompartmentPartsType && info.KeyFireCompartmentPartsType != GetExpSelFireCompartmentPartsType())
        {
            GC.KeepAlive(this);
            return false;
        }
        if (info.EnableFireCompartmentPartsShape && info.KeyFireCompartmentPartsShape != GetExpSelFireCompartmentPartsShape())
        {
            GC.KeepAlive(this);
            return false;
        }
        if (info.EnableFireCompartmentPartsCertificationNumber && info.KeyFireCompartmentPartsCertificationNumber != GetExpSelFireCompartmentPartsCertificationNumber())
        {
            GC.KeepAlive(this);
            return false;
        }
        // Reached only when no checked filter rejected the entity.
        return true;
    }

    /// <summary>
    /// These capability flags are false on the base entity, and only overrides change them.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsExpSelText()
    {
        return false;
    }

    /// <summary>
    /// The base text scale and size are -1, so in IsExpandSelect a key value is compared against -1
    /// unless a derived type overrides these.
    /// </summary>
    public virtual double GetExpSelTextScale()
    {
        return -1.0;
    }

    public virtual double GetExpSelTextSize()
    {
        return -1.0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsExpSelItem()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsExpSelItemSize()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsExpSelZone()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsExpSelElectricWire()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsExpSelElectricWireHeightSymbol()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsExpSelElectricWireSymbol()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsExpSelElCablePipe()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsExpSelFireCompartment()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsExpSelArchitectureInfo()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsExpSelFireCompartmentParts()
    {
        return false;
    }

    /// <summary>
    /// Returns the private viewport's name when the entity implements IPrivateViewport, and an
    /// empty string otherwise.
    /// </summary>
    public virtual string GetExpSelViewportName()
    {
        string result = "";
        if (this is IPrivateViewport privateViewport)
        {
            result = privateViewport.GetViewportName();
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Returns null for entities without ISharedViewport, which the shared viewport filter treats
    /// as no match.
    /// </summary>
    public virtual string[] GetExpSelSharedViewportNames()
    {
        string[] result = null;
        if (this is ISharedViewport sharedViewport)
        {
            result = sharedViewport.SharedViewportNames;
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Reads the "PenColor" parameter, and a value of 0 is replaced by the layer's pen colour with
    /// isByLayer set. Example: parameter "0" and layer PenColor 5 give 5 with isByLayer true. A
    /// missing parameter, or 0 with no layer found, gives 0 with isByLayer false.
    /// </summary>
    public virtual short GetExpSelPenColor(ref bool isByLayer)
    {
        short result = 0;
        isByLayer = false;
        string parameter = null;
        if (GetParameter("PenColor", ref parameter))
        {
            result = StringConvert.ToInt16(parameter);
            if (result == 0)
            {
                Layer layer = base.Database.Layers.FindLayer(LayerID);
                if (layer != null)
                {
                    result = layer.PenColor;
                    isByLayer = true;
                }
            }
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Uses the same resolution as GetExpSelPenColor, applied to "PenPattern" and the layer's
    /// PenPattern.
    /// </summary>
    public virtual short GetExpSelPenPattern(ref bool isByLayer)
    {
        short result = 0;
        isByLayer = false;
        string parameter = null;
        if (GetParameter("PenPattern", ref parameter))
        {
            result = StringConvert.ToInt16(parameter);
            if (result == 0)
            {
                Layer layer = base.Database.Layers.FindLayer(LayerID);
                if (layer != null)
                {
                    result = layer.PenPattern;
                    isByLayer = true;
                }
            }
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Uses the same resolution as GetExpSelPenColor, applied to "PenWidth" and the layer's
    /// PenWidth.
    /// </summary>
    public virtual short GetExpSelPenWidth(ref bool isByLayer)
    {
        short result = 0;
        isByLayer = false;
        string parameter = null;
        if (GetParameter("PenWidth", ref parameter))
        {
            result = StringConvert.ToInt16(parameter);
            if (result == 0)
            {
                Layer layer = base.Database.Layers.FindLayer(LayerID);
                if (layer != null)
                {
                    result = layer.PenWidth;
                    isByLayer = true;
                }
            }
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Puts the resolved colour index first, then adds the indexes that
    /// Database.Colors.GetNearIndexes returns for radius 200, skipping duplicates. The collection
    /// is empty when the parameter is missing, the layer is missing, or the layer's colour is also
    /// 0.
    /// </summary>
    public virtual Int16Collection GetExpSelNearPenColors(ref bool isByLayer)
    {
        Int16Collection result = new Int16Collection();
        isByLayer = false;
        string parameter = null;
        if (GetParameter("PenColor", ref parameter))
        {
            short colorNo = StringConvert.ToInt16(parameter);
            if (colorNo == 0)
            {
                Layer layer = base.Database.Layers.FindLayer(LayerID);
                if (layer == null)
                {
                    GC.KeepAlive(this);
                    return result;
                }
                colorNo = layer.PenColor;
                isByLayer = true;
                if (colorNo == 0)
                {
                    GC.KeepAlive(this);
                    return result;
                }
            }
            result.Add(colorNo);
            foreach (int nearIndex in base.Database.Colors.GetNearIndexes(colorNo, 200.0))
            {
                short item = (short)nearIndex;
                if (!result.Contains(item))
                {
                    result.Add(item);
                }
            }
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Reads "CGColor", and a value of 0 falls back to the layer. isByLayer is set as soon as the
    /// layer is found. If the layer's CGColor is also 0, the shading colour at the layer's pen
    /// colour index is used when that index is enabled, otherwise shading colour 1, both converted
    /// from ToArgb to uint.
    /// </summary>
    public virtual uint GetExpSelCGColor(ref bool isByLayer)
    {
        uint color = 0u;
        isByLayer = false;
        string parameter = null;
        if (GetParameter("CGColor", ref parameter))
        {
            color = StringConvert.ToUInt32(parameter);
            if (color == 0)
            {
                Layer layer = base.Database.Layers.FindLayer(LayerID);
                if (layer != null)
                {
                    isByLayer = true;
                    uint layerColor = layer.CGColor;
                    if (layerColor == 0)
                    {
                        int penColor = layer.PenColor;
                        color = ((!Application.ColorSettings.ShadingColors.IsEnableIndex(penColor)) ? ((uint)Application.ColorSettings.ShadingColors[1].Color.ToArgb()) : ((uint)Application.ColorSettings.ShadingColors[layer.PenColor].Color.ToArgb()));
                    }
                    else
                    {
                        color = layerColor;
                    }
                }
            }
        }
        GC.KeepAlive(this);
        return color;
    }

    /// <summary>
    /// Tries "BaseFloor" first, then "BaseFloorName", and returns null when neither parameter is
    /// available.
    /// </summary>
    public virtual string GetExpSelFloor()
    {
        string parameter = "";
        if (GetParameter("BaseFloor", ref parameter))
        {
            return parameter;
        }
        if (GetParameter("BaseFloorName", ref parameter))
        {
            return parameter;
        }
        return null;
    }

    /// <summary>
    /// Parses "BasePoint" into doubles and uses the third component, rounded by Calc.RoundEntity.
    /// For external entities the external base point's Z is added after rounding. Fewer than three
    /// components returns null. The default ToString formats the number using the current culture.
    /// </summary>
    public virtual string GetExpSelHeight()
    {
        string parameter = "";
        if (GetParameter("BasePoint", ref parameter))
        {
            double[] array = StringConvert.ToDoubleArray(parameter);
            if (array.Length >= 3)
            {
                double result = Calc.RoundEntity(array[2]);
                if (base.IsExternal)
                {
                    ValleLia.Math.Point externalBasePoint = base.ExternalBasePoint;
                    result += externalBasePoint.Z;
                }
                GC.KeepAlive(this);
                return result.ToString();
            }
        }
        GC.KeepAlive(this);
        return null;
    }

    /// <summary>
    /// Returns null unless IsModuleBase. Otherwise the text is ModuleType, with " " and the pipe
    /// name appended for pipe module data. Example: type "X" and name "P" give "X P".
    /// </summary>
    public virtual string GetExpSelGroupOfModule()
    {
        if (!IsModuleBase)
        {
            return null;
        }
        string text = ModuleType;
        if (moduleData.DataType == ModuleData.DataTypes.Pipe)
        {
            PipeModuleData pipeModuleData = (PipeModuleData)moduleData;
            text += $" {pipeModuleData.Name}";
        }
        GC.KeepAlive(this);
        return text;
    }

    /// <summary>
    /// Like the group text, but pipe modules also append the number, giving "X P N", so item keys
    /// separate pipes that share a group.
    /// </summary>
    public virtual string GetExpSelItemOfModule()
    {
        if (!IsModuleBase)
        {
            return null;
        }
        string text = ModuleType;
        if (moduleData.DataType == ModuleData.DataTypes.Pipe)
        {
            PipeModuleData pipeModuleData = (PipeModuleData)moduleData;
            string number = pipeModuleData.Number;
            text += $" {pipeModuleData.Name} {number}";
        }
        GC.KeepAlive(this);
        return text;
    }

    /// <summary>
    /// The base group, item, size, purpose, zone, blink, fire and architecture getters return null,
    /// so derived entity types must override them to supply real values.
    /// </summary>
    public virtual string GetExpSelGroup()
    {
        return null;
    }

    public virtual string GetExpSelItem()
    {
        return null;
    }

    public virtual double GetExpSelItemThickness()
    {
        return 0.0;
    }

    public virtual string GetExpSelItemSize()
    {
        return null;
    }

    public virtual string GetExpSelItemPurposeKind()
    {
        return null;
    }

    public virtual string GetExpSelItemPurposeGroupName()
    {
        return null;
    }

    public virtual string GetExpSelItemPurposeName()
    {
        return null;
    }

    public virtual string GetExpSelZoneCategory()
    {
        return null;
    }

    public virtual string GetExpSelZoneName()
    {
        return null;
    }

    public virtual string GetExpSelBlinkPartition()
    {
        return null;
    }

    /// <summary>
    /// The base article mark material is uint.MaxValue, and the base construct and wiring material
    /// ID are 0.
    /// </summary>
    public virtual uint GetExpSelArticleMarkMaterial()
    {
        return uint.MaxValue;
    }

    public virtual ArticleMarkDetail GetExpSelArticleMark()
    {
        return null;
    }

    public virtual uint GetExpSelConstruct()
    {
        return 0u;
    }

    public virtual string GetExpSelElCableWiringMaterialGroupName()
    {
        return null;
    }

    public virtual uint GetExpSelElCableWiringMaterialID()
    {
        return 0u;
    }

    public virtual string GetExpSelFireCompartmentType()
    {
        return null;
    }

    public virtual string GetExpSelFireCompartmentArea()
    {
        return null;
    }

    /// <summary>
    /// Returns the string form of the FireProof property, which the fire-proof filter compares
    /// against KeyFireProof.
    /// </summary>
    public virtual string GetExpSelFireProof()
    {
        string result = FireProof.ToString();
        GC.KeepAlive(this);
        return result;
    }

    public virtual string GetExpSelArchitectureInfoMaterialName()
    {
        return null;
    }

    public virtual string GetExpSelFireCompartmentPartsType()
    {
        return null;
    }

    public virtual string GetExpSelFireCompartmentPartsShape()
    {
        return null;
    }

    public virtual string GetExpSelFireCompartmentPartsCertificationNumber()
    {
        return null;
    }

    /// <summary>
    /// An entity can be selected by select-all only if it is drawn on the surface and its layer is
    /// searchable there.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool CanSelectAll(IDrawingSurface drawingSurface)
    {
        if (!IsDraw(drawingSurface))
        {
            return false;
        }
        bool result = base.Database.IsLayerSearch(layerID, drawingSurface);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// On viewport surfaces, the entity must first pass the floor check and then the clip-hide
    /// check. CheckFloorRange chooses between the floor-range check and the single-floor check.
    /// Layer thumbnails are always drawn after that. Otherwise the layer display setting decides,
    /// and non-viewport surfaces skip the floor and clip checks.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool IsDraw(IDrawingSurface drawingSurface)
    {
        if (drawingSurface.Type == DrawingSurfaceType.Viewport)
        {
            Viewport viewport = (Viewport)drawingSurface;
            if (CheckFloorRange)
            {
                if (!IsDrawFloorRange(viewport))
                {
                    return false;
                }
            }
            else if (!IsDrawFloor(viewport))
            {
                return false;
            }
            if (IsClipHide(viewport, IsShowClipHide(viewport)))
            {
                return false;
            }
        }
        if (drawingSurface.LayerThumbnail)
        {
            GC.KeepAlive(this);
            return true;
        }
        bool result = base.Database.IsLayerDisplay(layerID, drawingSurface);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Applies only when EnabledBaseFloor is set and BaseFloor is not empty, and returns true
    /// otherwise. The viewport must display the floor for this external ID and layer. For external
    /// entities whose viewport has a layer-referring external base viewport, that base viewport
    /// must also show the floor, looked up with external ID 0.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsDrawFloor(Viewport viewport)
    {
        if (EnabledBaseFloor && !string.IsNullOrEmpty(BaseFloor))
        {
            uint currentLayerId = layerID;
            if (!viewport.IsDisplayFloor(ExternalID, currentLayerId, BaseFloor))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (IsExternal && viewport.ExternalBaseViewport != null && viewport.ExternalBaseViewportReferLayer)
            {
                // If a floor name from before the exchange is recorded for this entity ID, that
                // name is checked in the external base viewport instead of the current BaseFloor.
                string text = BaseFloor;
                if (base.Database.ExternalReferenceBeforeExchangeFloorName != null && base.Database.ExternalReferenceBeforeExchangeFloorName.ContainsKey(base.ID))
                {
                    text = base.Database.ExternalReferenceBeforeExchangeFloorName[base.ID];
                }
                if (!viewport.ExternalBaseViewport.IsDisplayFloor(0u, layerID, text))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
        }
        return true;
    }
}
