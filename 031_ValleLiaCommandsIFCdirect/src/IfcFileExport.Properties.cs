using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// The instances every export shares: owner history, placements, property sets and their
    /// relations.
    /// </summary>
    public partial class IfcFileExport
    {
        unsafe private IfcEntity CreateInstance(string className)
        {
            IntPtr ptr = Marshal.StringToHGlobalAnsi(className);
            var id = Module1.sdaiCreateInstanceBN(hModel, (sbyte*)ptr.ToPointer());
            Marshal.FreeHGlobal(ptr);
            return new IfcEntity(hModel, id, ExportSettings);
        }

        /// <summary>
        /// Whether the export settings take the element: pipes, ducts, electric, machines, steel,
        /// sleeves, architecture, general 3D shapes and spaces each have their switch; other kinds
        /// (texts, measures, 2D shapes, system entities) are not written.
        /// </summary>
        public bool IsExportEntity(Entity entity)
        {
            switch (entity.EntityCategoryType)
            {
                case EntityInfo.CategoryTypes.Pipe:
                    return ExportSettings.EnablePipe;
                case EntityInfo.CategoryTypes.Duct:
                    return ExportSettings.EnableDuct;
                case EntityInfo.CategoryTypes.Electric:
                    return ExportSettings.EnableElectric;
                case EntityInfo.CategoryTypes.Machine:
                    return ExportSettings.EnableMachine;
                case EntityInfo.CategoryTypes.Steel:
                    return ExportSettings.EnableSteel;
                case EntityInfo.CategoryTypes.SleeveInsert:
                    return ExportSettings.EnableSleeve;
                case EntityInfo.CategoryTypes.Architecture:
                    return ExportSettings.EnableArchitecture;
                case EntityInfo.CategoryTypes.General3D:
                    return ExportSettings.Enable3DGeneral;
                case EntityInfo.CategoryTypes.Zone:
                    return ExportSettings.EnableSpace;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The one owner history of the file: this application, its user, created at the time the
        /// export began.
        /// </summary>
        private IfcEntity GetOwnerHistory()
        {
            if (ifcOwnerHistory == null)
            {
                ifcPerson = CreateInstance("IfcPerson");
                ifcPerson.AddString("FamilyName", Environment.UserName);
                ifcOrganization = CreateInstance("IfcOrganization");
                ifcOrganization.AddString("Name", System.Windows.Forms.Application.CompanyName);
                ifcPersonAndOrganization = CreateInstance("IfcPersonAndOrganization");
                ifcPersonAndOrganization.AddEntity("ThePerson", ifcPerson);
                ifcPersonAndOrganization.AddEntity("TheOrganization", ifcOrganization);
                ifcApplication = CreateInstance("IfcApplication");
                ifcApplication.AddEntity("ApplicationDeveloper", ifcOrganization);
                ifcApplication.AddString("Version", System.Windows.Forms.Application.ProductVersion);
                ifcApplication.AddString("ApplicationFullName", System.Windows.Forms.Application.ProductName);
                ifcApplication.AddString("ApplicationIdentifier", System.Windows.Forms.Application.ProductName);
                ifcOwnerHistory = CreateInstance("IfcOwnerHistory");
                ifcOwnerHistory.AddEntity("OwningUser", ifcPersonAndOrganization);
                ifcOwnerHistory.AddEntity("OwningApplication", ifcApplication);
                ifcOwnerHistory.AddEnum("ChangeAction", "ADDED");
                ifcOwnerHistory.AddInteger("CreationDate", GetTimeStamp());
            }
            return ifcOwnerHistory;
        }

        /// <summary>
        /// A local placement at org with the Z axis zDir and the X axis xDir, relative to parent
        /// (none: absolute).
        /// </summary>
        private IfcEntity GetLocalPlacement(Point org, Point zDir, Point xDir, IfcEntity parent)
        {
            IfcEntity location = CreateInstance("IfcCartesianPoint");
            location.AddDoubleArr("Coordinates", org.X, org.Y, org.Z);
            IfcEntity axis = CreateInstance("IfcDirection");
            axis.AddDoubleArr("DirectionRatios", zDir.X, zDir.Y, zDir.Z);
            IfcEntity refDirection = CreateInstance("IfcDirection");
            refDirection.AddDoubleArr("DirectionRatios", xDir.X, xDir.Y, xDir.Z);
            IfcEntity axis2Placement = CreateInstance("IfcAxis2Placement3D");
            axis2Placement.AddEntity("Location", location);
            axis2Placement.AddEntity("Axis", axis);
            axis2Placement.AddEntity("RefDirection", refDirection);
            IfcEntity placement = CreateInstance("IfcLocalPlacement");
            if (parent != null)
            {
                placement.AddEntity("PlacementRelTo", parent);
            }
            placement.AddEntity("RelativePlacement", axis2Placement);
            return placement;
        }

        /// <summary>
        /// A property set named name; its properties are added by the caller (AddHasProperties).
        /// The set's name is recorded on ifcEntity, so later sets of the same name are skipped.
        /// </summary>
        private IfcEntity CreateIFCPropertySet(string name, IfcEntity ifcEntity)
        {
            IfcEntity propertySet = CreateInstance("IfcPropertySet");
            propertySet.AddString("GlobalId", IfcEntity.GetUID(guids));
            propertySet.AddEntity("OwnerHistory", GetOwnerHistory());
            propertySet.AddString("Name", name);
            if (ifcEntity != null && ifcEntity.ExportPset != null && !ifcEntity.ExportPset.Contains(name))
            {
                ifcEntity.ExportPset.Add(name);
            }
            return propertySet;
        }

        /// <summary>
        /// A single value property; its value is an IfcLabel when isLabel, else an IfcText (long
        /// texts, such as packed data, that a label cannot hold).
        /// </summary>
        private IfcEntity CreateIFCPropertySingleValue(string name, string description, string value, bool isLabel)
        {
            IfcEntity property = CreateInstance("IfcPropertySingleValue");
            property.AddString("Name", name);
            property.AddString("Description", description);
            property.AddTypedValue("NominalValue", isLabel ? "IfcLabel" : "IfcText", value ?? "");
            return property;
        }

        /// <summary>A list value property of labels.</summary>
        private IfcEntity CreateIFCPropertyListValue(string name, string description, string[] values)
        {
            IfcEntity property = CreateInstance("IfcPropertyListValue");
            property.AddString("Name", name);
            property.AddString("Description", description);
            property.AddTypedValues("ListValues", "IfcLabel", values);
            return property;
        }

        /// <summary>A complex property that groups the given properties under one name.</summary>
        private IfcEntity CreateIFCComplexProperty(string name, string description, IfcEntities properties)
        {
            IfcEntity property = CreateInstance("IfcComplexProperty");
            property.AddString("Name", name);
            property.AddString("Description", description);
            property.AddString("UsageName", name);
            property.AddHasProperties(properties);
            return property;
        }

        /// <summary>Relates the property set to the objects it describes.</summary>
        private IfcEntity AddRelDefinesByProperties(IfcEntity ifcPropertySet, IfcEntity[] ifcRelated)
        {
            IfcEntity relation = CreateInstance("IfcRelDefinesByProperties");
            relation.AddString("GlobalId", IfcEntity.GetUID(guids));
            relation.AddEntity("OwnerHistory", GetOwnerHistory());
            relation.AddEntityArr("RelatedObjects", ifcRelated);
            relation.AddEntity("RelatingPropertyDefinition", ifcPropertySet);
            return relation;
        }
    }
}
