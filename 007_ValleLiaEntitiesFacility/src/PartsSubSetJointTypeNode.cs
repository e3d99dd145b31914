/*
 * Holds one joint choice for a parts subset: optional match conditions plus joint data that names
 * an assembly path and joint name. The node is bound either to a parent PartsSubSet or to a
 * PartsSheets, and every joint data object it creates is built on that binding. Callers normally
 * test IsMatch on a chain of items and then call Find or FindByPolyHeader. Both of those hand the
 * search to the joint data. State is stored and restored through keys derived from one base key,
 * and also moves through Copy and the Info objects. When conditions are null the node matches any
 * items.
 */
using System;
using System.Text;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    [Serializable()]
    public class PartsSubSetJointTypeNode
    {
        #region Private Members

        /// <summary>
        /// Null means no restriction, so IsMatch returns true for any items.
        /// </summary>
        private PartsSubSetJointConditions conditions;
        private PartsSubSetJointData jointData;

        private PartsSubSet parent;

        /// <summary>
        /// Skipped by serialization, so after deserializing this is null and the PartsSheets
        /// property can only answer through parent.
        /// </summary>
        [NonSerialized()]
        private PartsSheets partsSheets;

        #endregion

        #region Constructors

        /// <summary>
        /// Binds to sheets only; parent stays null, so the PartsSheets property returns this
        /// object.
        /// </summary>
        public PartsSubSetJointTypeNode(PartsSheets partsSheets)
        {
            jointData = new PartsSubSetJointData(partsSheets);
            this.partsSheets = partsSheets;
        }

        /// <summary>
        /// Binds to a parent; the sheets field stays null and sheets are fetched from the parent
        /// when asked.
        /// </summary>
        public PartsSubSetJointTypeNode(PartsSubSet parent)
        {
            jointData = new PartsSubSetJointData(parent);
            this.parent = parent;
        }

        #endregion

        #region Public Properties

        public PartsSubSetJointData JointData
        {
            get
            {
                return jointData;
            }
            set
            {
                jointData = value;
            }
        }

        public PartsSubSetJointConditions Conditions
        {
            get
            {
                return conditions;
            }
            set
            {
                conditions = value;
            }
        }

        /// <summary>
        /// Parent takes precedence over the stored sheets; null when the node has neither.
        /// </summary>
        public PartsSheets PartsSheets
        {
            get
            {
                if (parent != null)
                {
                    return parent.GetPartsSheets();
                }
                else if (partsSheets != null)
                {
                    return partsSheets;
                }
                return null;
            }
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Deep copy, with null parts in the source copied as null. New joint data is bound to this
        /// node's parent or sheets, not the source's. A null source leaves this node unchanged.
        /// </summary>
        public void Copy(PartsSubSetJointTypeNode source)
        {
            if (source == null)
            {
                return;
            }

            if (source.conditions != null)
            {
                conditions = new PartsSubSetJointConditions();
                conditions.Copy(source.conditions);
            }
            else
            {
                conditions = null;
            }

            if (source.jointData != null)
            {
                if (parent != null)
                {
                    jointData = new PartsSubSetJointData(parent);
                }
                else
                {
                    jointData = new PartsSubSetJointData(partsSheets);
                }

                jointData.Copy(source.jointData);
            }
            else
            {
                jointData = null;
            }
        }

        /// <summary>
        /// With base key "N", the conditions flag and section use "N.Co" and the joint data uses
        /// "N.JD". The flag starts false and is passed by ref to ReadBoolean.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            bool conditionsDefined = false;
            reader.ReadBoolean(key + ".Co", ref conditionsDefined);
            if (conditionsDefined)
            {
                conditions = new PartsSubSetJointConditions();
                conditions.Read(reader, key + ".Co");
            }
            else
            {
                conditions = null;
            }

            // Joint data is always rebuilt here, whether or not it was present when written.
            jointData = parent != null ? new PartsSubSetJointData(parent) : new PartsSubSetJointData(partsSheets);
            jointData.Read(reader, key + ".JD");
        }

        /// <summary>
        /// The conditions flag is written every time, so Read can tell absent conditions from
        /// present ones. The joint data section is skipped when it is null.
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            if (conditions != null)
            {
                writer.WriteBoolean(key + ".Co", true);
                conditions.Write(writer, key + ".Co");
            }
            else
            {
                writer.WriteBoolean(key + ".Co", false);
            }

            if (jointData != null)
            {
                jointData.Write(writer, key + ".JD");
            }
        }

        /// <summary>
        /// Builds and fills a local instance that shadows the field. The field is replaced only
        /// after UpdateFromParts has loaded it from the parts folder found for the path.
        /// </summary>
        public void AddAssembly(string name, string path)
        {
            PartsSubSetJointData jointData = parent != null ? new PartsSubSetJointData(parent) : new PartsSubSetJointData(partsSheets);
            jointData.JointName = name;
            jointData.AssemblyPath = path;

            PartsFolder partsFolder = jointData.GetPartsFolder();

            jointData.UpdateFromParts(partsFolder);

            this.jointData = jointData;
        }

        /// <summary>
        /// 条件にあっているかどうかチェック。
        /// </summary>
        public bool IsMatch(ChainedItems items)
        {
            if (conditions == null)
            {
                return true;
            }
            return conditions.IsMatch(items);
        }

        /// <summary>
        /// 部品構成が接合管に接続可能かどうか検査する。
        /// </summary>
        public PartsSubSetJointData.FindResult Find(SizeTable sizetable, ChainedItems items, short parentNo, ref PartsID partsID, ref double difference, bool alleviation, ref int matchCount)
        {
            partsID = null;
            if (jointData == null)
            {
                return PartsSubSetJointData.FindResult.NotFound;
            }
            if (items == null || items.Count == 0)
            {
                return PartsSubSetJointData.FindResult.NotFound;
            }

            return jointData.Find(sizetable, items, parentNo, ref partsID, ref difference, alleviation, ref matchCount);
        }

        /// <summary>
        /// 部品構成が接合管に接続可能かどうか検査する。
        /// </summary>
        public PartsSubSetJointData.FindResult FindByPolyHeader(SizeTable sizetable, ChainedItems items, ref PartsID partsID)
        {
            partsID = null;
            if (jointData == null)
            {
                return PartsSubSetJointData.FindResult.NotFound;
            }
            if (items == null || items.Count == 0)
            {
                return PartsSubSetJointData.FindResult.NotFound;
            }

            return jointData.FindByPolyHeader(sizetable, items, ref partsID);
        }

        /// <summary>
        /// Maps the assembly path to the given language through PartsID. It then refreshes the
        /// joint name from the folder's "名称" property. If no folder is found, the old name is kept.
        /// </summary>
        public void ConvertParts(SpotPartsTreeLanguage language)
        {
            if (jointData != null)
            {
                string path = jointData.AssemblyPath;
                if (!string.IsNullOrEmpty(path))
                {
                    // The text after the last valvavan is stripped. A valvavan at index 0 is left alone
                    // because the test is "> 0". For example, "A.B.C" becomes "A.B".
                    if (path.LastIndexOf('.') > 0)
                    {
                        path = path.Substring(0, path.LastIndexOf('.'));
                    }
                }
                // An empty or null path reaches PartsID unchanged, since the trimming only runs on
                // a non-empty path.
                PartsID partsID = new PartsID(path);

                jointData.AssemblyPath = partsID.GetPartsIDByLanguage(language).FolderFullID;

                PartsFolder partsFolder = jointData.GetPartsFolder();
                if (partsFolder != null)
                {
                    jointData.JointName = partsFolder.GetPropertyValue("名称");
                }
            }
        }

        /// <summary>
        /// Same flow as the language overload, but the trimmed path is mapped through the
        /// conversion table.
        /// </summary>
        public void ConvertParts(PathConvertInfos infos)
        {
            if (jointData != null)
            {
                string path = jointData.AssemblyPath;
                if (!string.IsNullOrEmpty(path))
                {
                    // The suffix after the last valvavan is stripped the same way as in the language
                    // overload, before the table lookup.
                    if (path.LastIndexOf('.') > 0)
                    {
                        path = path.Substring(0, path.LastIndexOf('.'));
                    }
                }
                jointData.AssemblyPath = infos.Convert(path);

                PartsFolder partsFolder = jointData.GetPartsFolder();
                if (partsFolder != null)
                {
                    jointData.JointName = partsFolder.GetPropertyValue("名称");
                }
            }
        }

        /// <summary>
        /// jointData is compared with the static object.Equals, so two null joint data objects
        /// count as equal. conditions are equal when both are null or when Equals on this side is
        /// true.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            PartsSubSetJointTypeNode source = obj as PartsSubSetJointTypeNode;
            if (ReferenceEquals(source, null))
            {
                return false;
            }

            if (!Equals(jointData, source.jointData))
            {
                return false;
            }

            if (conditions != null)
            {
                if (!conditions.Equals(source.conditions))
                {
                    return false;
                }
            }
            else
            {
                if (source.conditions != null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Parts that are null here are left unset in the returned info.
        /// </summary>
        public PartsSubSetJointTypeNodeInfo GetPartsSubSetJointTypeNodeInfo()
        {
            PartsSubSetJointTypeNodeInfo info = new PartsSubSetJointTypeNodeInfo();

            if (conditions != null)
            {
                info.Conditions = conditions.GetPartsSubSetJointConditionsInfo();
            }

            if (jointData != null)
            {
                info.JointData = jointData.GetPartsSubSetJointDataInfo();
            }

            return info;
        }

        /// <summary>
        /// Returns false only for a null info. A null part in the info leaves the matching field as
        /// it was, rather than clearing it as Copy does.
        /// </summary>
        public bool SetPartsSubSetJointTypeNodeInfo(PartsSubSetJointTypeNodeInfo info)
        {
            if (info == null)
            {
                return false;
            }

            if (info.Conditions != null)
            {
                conditions = new PartsSubSetJointConditions();
                conditions.SetPartsSubSetJointConditionsInfo(info.Conditions);
            }

            if (info.JointData != null)
            {
                // The joint data is rebuilt on this node's parent or sheets before the info is applied.
                jointData = parent != null ? new PartsSubSetJointData(parent) : new PartsSubSetJointData(partsSheets);
                jointData.SetPartsSubSetJointDataInfo(info.JointData);
            }

            return true;
        }
        #endregion
    }
}
