/*
 * Maps IFC property sets onto CEQ items for an import that derives from DWGdirect.Import. It reads
 * BE-Bridge architecture codes and sleeve shape values, and can decode a zlib-packed
 * light-distribution XML carried in a property. Entities are routed to the default layer category
 * or the add-in category by IFC class, and subsets and purposes are created from the shared
 * new-document settings. The nested types hold the import's working data: a list of entities with
 * per-entry flag bits, and estimate keys in a sorted dictionary that maps each key to a list of
 * IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Commands;
using ValleLia.Commands.DWGdirect;
using ValleLia.Drawing;
using static ValleLia.Drawing.Layer;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using static ValleLia.Application;
using PColor = System.Drawing.Color;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// SPFデータを取り込むコマンドを実行する
    /// </summary>
    public partial class Import : DWGdirect.Import
    {
        #region BEブリッジごとのデータ取り込み
        // BEブリッジ仕様書モデルエンティティ
        private bool PsetBEBridge_ArchitectureCommon(IfcPropertySets psets, ValleLia.Entities.FacilityItems.CEQItem item)
        {
            // Returns false when the ArchitectureCommon set is missing or either pattern number is
            // empty. Values assigned before such a return, such as the parts number, stay on item.
            string bee;
            IfcPropertySet pset = null;
            if (!psets.TryGetValue(PsetBEBridge_Hedder + "ArchitectureCommon", out pset))
                return false;

            // The parts number is read only from files of version 7 or later.
            if (ceqImportFile.Version >= 7)
            {
                bee = pset.GetString("parts_number", "");
                item.Architecture.ArchitectureNo = bee;
            }

            bee = pset.GetString("large_pattern_number", "");
            if (string.IsNullOrEmpty(bee))
                return false;
            // The text is converted to a number, padded to two digits, and parsed back. For
            // example, "7" becomes "07" and BECodeL becomes 7; with a small number of "12", BECode
            // becomes "0712". Numbers of 100 or more keep three digits.
            string beCodeL = StringConvert.ToInt32(bee).ToString("00");
            item.BECodeL = int.Parse(beCodeL);

            bee = pset.GetString("small_pattern_number", "");
            if (string.IsNullOrEmpty(bee))
                return false;
            string beCodeS = StringConvert.ToInt32(bee).ToString("00");
            item.BECodeS = int.Parse(beCodeS);

            item.BECode = beCodeL + beCodeS;
            // A small pattern number of 0 marks the item as IsOther.
            item.IsOther = item.BECodeS == 0;

            item.Architecture.BasePoint = item.Facility.BasePoint;
            item.Architecture.MajorVector = item.Facility.MajorVector;
            item.Architecture.MinorVector = item.Facility.MinorVector;
            // Connect slots 0 to 3 are indexed directly, and null slots leave the matching
            // standard point untouched.
            var connectItem = item.Facility.ConnectItems[0];
            if (connectItem != null)
                item.Architecture.StandardPoint1 = connectItem.Point;
            connectItem = item.Facility.ConnectItems[1];
            if (connectItem != null)
                item.Architecture.StandardPoint2 = connectItem.Point;
            connectItem = item.Facility.ConnectItems[2];
            if (connectItem != null)
                item.Architecture.StandardPoint3 = connectItem.Point;
            connectItem = item.Facility.ConnectItems[3];
            if (connectItem != null)
                item.Architecture.StandardPoint4 = connectItem.Point;

            // Only the rectangular and circular sleeve sets are copied. Names are trimmed and
            // upper-cased, values are trimmed, and empty values are skipped; a name found in both
            // sets keeps the value from the set enumerated later.
            foreach (string key in psets.Keys)
            {
                IfcPropertySet setName = psets[key];
                if (key != PsetBEBridge_Hedder + "SleeveRectangular" && key != PsetBEBridge_Hedder + "SleeveCircular")
                    continue;
                foreach (string name in setName.Keys)
                {
                    string name2 = name.Trim().ToUpper();
                    string value = setName.GetString(name, "");
                    if (string.IsNullOrEmpty(value) == false)
                    {
                        value = value.Trim();
                        item.Architecture.ShapeDatas.set_String(name2, value);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// LP_DATA is decompressed into lpdata.xml in a new temporary folder and loaded into a
        /// fresh object. lpData is replaced, and the data registered, only when both steps succeed;
        /// otherwise lpData is unchanged and the method returns false.
        /// </summary>
        private bool TryGetLightDistributionDataByPsetLorvolin(IfcPropertySets psets, ref ValleLia.Tools.LightDistributionData lpData)
        {
            IfcPropertySet pset = null;
            // The "Pset_Lorvolin" set is tried first; "Lorvolin_LP" is used only when it is
            // absent.
            if (psets.TryGetValue("Pset_Lorvolin", out pset) == false &&
                psets.TryGetValue("Lorvolin_LP", out pset) == false)
                return false;
            string files = pset.GetString("LP_DATA", "");
            if (string.IsNullOrEmpty(files))
                return false;

            string folder = Temporary.CreateFolder();
            string filePath = folder + @"\" + "lpdata.xml";
            bool succeeded = false;
            if (Zip.DecompressZlib(files, filePath))
            {
                var lpData2 = new ValleLia.Tools.LightDistributionData();
                if (lpData2.LoadXml(filePath))
                {
                    LpLightDistributionDatas.SetLightDistributionDataToFile(lpData2);
                    lpData = lpData2;
                    succeeded = true;
                }
            }

            // The temporary folder is deleted on every path after it has been created.
            Temporary.DeleteFolder(folder);
            return succeeded;
        }

        #endregion

        /// <summary>
        /// 設定に従ってレイヤカテゴリを取得する
        /// </summary>
        /// <param name="ifcEntity"></param>
        /// <param name="defaultCategory"></param>
        /// <param name="isSetSleeve"></param>
        /// <returns></returns>
        private LayerCategory GetCreateLayerCategory(IfcEntity ifcEntity, LayerCategory defaultCategory,
            ref bool isSetSleeve)
        {
            // The listed building-element classes keep defaultCategory, and every other class goes
            // to the addin category. isSetSleeve is set on every path and is true only for a
            // provision-for-void proxy.
            LayerCategory layercategory;
            string entityClass = ifcEntity.EntityClass;
            switch (entityClass)
            {
                case "IfcBuildingElement":
                case "IfcBeam":
                case "IfcBuildingElementComponent":
                case "IfcBuildingElementPart":
                case "IfcReinforcingElement":
                case "IfcReinforcingBar":
                case "IfcReinforcingMesh":
                case "IfcTendon":
                case "IfcTendonAnchor":
                case "IfcColumn":
                case "IfcCovering":
                case "IfcCurtainWall":
                case "IfcDoor":
                case "IfcFooting":
                case "IfcMember":
                case "IfcPile":
                case "IfcPlate":
                case "IfcRailing":
                case "IfcRamp":
                case "IfcRampFlight":
                case "IfcRoof":
                case "IfcSlab":
                case "IfcStair":
                case "IfcStairFlight":
                case "IfcWall":
                case "IfcWallStandardCase":
                case "IfcBeamStandardCase":
                case "IfcColumnStandardCase":
                case "IfcWindow":
                    layercategory = defaultCategory;
                    isSetSleeve = false;
                    break;

                case "IfcBuildingElementProxy":
                    string objectType = ifcEntity.GetString("ObjectType");
                    string predefinedType = ifcEntity.GetString("PredefinedType");
                    // Either the ObjectType text or the enumeration form of PredefinedType is
                    // enough to match. A proxy that matches neither goes to the addin category
                    // like an unknown class.
                    if (objectType == "ProvisionForVoid" || predefinedType == ".PROVISIONFORVOID.")
                    {
                        layercategory = defaultCategory;
                        isSetSleeve = true;
                    }
                    else
                    {
                        layercategory = LayerCategory.addin;
                        isSetSleeve = false;
                    }

                    break;

                default:
                    layercategory = LayerCategory.addin;
                    isSetSleeve = false;
                    break;
            }

            return layercategory;
        }

        /// <summary>
        /// 外部組部材名表・外部組部材図形名表から名表を作成する
        /// </summary>
        private void CreateSubsetsAndPurposesForExternal()
        {
            ValleLia.Tools.NewDocumentData nddata = LocalSettingsData.GetNewDocumentData(SharingSettings.SharingModeDocument);
            // Subsets are created first and keyed by name, so that each purpose can be linked to
            // its subset's ID.
            var subsetList = new Dictionary<string, PartsSubSet>();
            foreach (string name in nddata.PartsSubSetCreateItem.PartsSubSetInfos.Infos.Keys)
            {
                var partsSubSet =
                    (PartsSubSet) CreateEntity(typeof(PartsSubSet));
                partsSubSet.SetPartsSubSetInfo(nddata.PartsSubSetCreateItem.PartsSubSetInfos.Infos[name]);
                subsetList[name] = partsSubSet;
            }

            foreach (string name in nddata.PurposeCreateItem.PurposeInfos.Infos.Keys)
            {
                ValleLia.Tools.PurposeInfo purposeInfo = nddata.PurposeCreateItem.PurposeInfos.Infos[name];
                // A purpose whose SubSetName matches no created subset is skipped without being
                // created.
                if (subsetList.ContainsKey(purposeInfo.SubSetName))
                {
                    uint subIDs = subsetList[purposeInfo.SubSetName].ID;
                    var purpose =
                        (Purpose) CreateEntity(typeof(Purpose));
                    purpose.SetPurposeInfo(nddata.PurposeCreateItem.PurposeInfos.Infos[name], subIDs);
                }
            }
        }

        /// <summary>
        /// ファイルを正常に外部組部材図形として作成できたかどうか？
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CEQ_IsSuccessCreateItem(string blockName, ref string layerName)
        {
            byte removeOverlapped = (byte) (importSettings.FlagRemoveOverlappedDWG ? 0 : 1);
            bool isSuccess = ceqImportFile.IsSuccessCreateItem(blockName, removeOverlapped != 0, ref layerName);
            return isSuccess;
        }

        /// <summary>
        /// A plain holder that pairs a parts item with its primitive list, through public fields.
        /// </summary>
        public class UserPartsItem
        {
            public ValleLia.Databases.PartsItem PartsItem;
            public ValleLia.Primitives.PrimitiveList PrimitiveList;
        }

        /// <summary>
        /// CreateEntityクラス
        /// </summary>
        public class CreateEntityList : IEnumerable
        {
            /// <summary>
            /// Kept parallel to entityList: the byte at index i belongs to entity i. Bit 0 (0x01)
            /// is the original-property-set flag and bit 1 (0x02) is the grouping flag.
            /// </summary>
            private List<Entity> entityList;
            private List<byte> flagsList = null;

            public CreateEntityList()
            {
                entityList = new List<Entity>();
                flagsList = new List<byte>();
            }

            /// <summary>
            /// 指定位置の部品図形を取得する
            /// </summary>
            public Entity this[int index]
            {
                get { return entityList[index]; }
            }

            /// <summary>
            /// オリジナル属性集合であるかどうか？
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public bool GetOriginalPropertySet(int index)
            {
                // Only bit 0 is tested. For example, flags 0x02 gives false here, while
                // get_OriginalGrouping gives true for the same entry.
                int flags = flagsList[index] & 0x0001;
                return (byte) flags != 0;
            }

            /// <summary>
            /// オリジナル属性集合であるかどうかを設定する
            /// </summary>
            public void set_OriginalPropertySet(int index, [MarshalAs(UnmanagedType.U1)] bool value)
            {
                byte flags;
                if (value == false)
                    flags = (byte) (flagsList[index] & ~0x0001);
                else
                    flags = (byte) (flagsList[index] | 0x0001);
                flagsList[index] = flags;
            }

            /// <summary>
            /// 取り込み時グループ化対象であるかどうか？
            /// </summary>
            [return:MarshalAs(UnmanagedType.U1)]
            public bool get_OriginalGrouping(int index)
            {
                // Shifting right by one brings bit 1 down to be tested. For example, 0x02 gives 1,
                // which is true.
                int flags = flagsList[index] >> 1 & 0x0001;
                return (byte) flags != 0;
            }

            public void set_OriginalGrouping(int index, [MarshalAs(UnmanagedType.U1)] bool value)
            {
                byte flags;
                if (value == false)
                    flags = (byte) (flagsList[index] & ~0x0002);
                else
                    flags = (byte) (flagsList[index] | 0x0002);
                flagsList[index] = flags;
            }

            /// <summary>
            /// 要素数を取得する
            /// </summary>
            public int Count => entityList.Count;

            /// <summary>
            /// エントリのEnumeratorを取得する
            /// </summary>
            public virtual IEnumerator GetEnumerator()
            {
                // Enumerates entities only; flags are reached by index.
                return entityList.GetEnumerator();
            }

            /// <summary>
            /// 部品図形のリストを取得する
            /// </summary>
            public List<Entity> GetEntityList()
            {
                // Returns the internal list itself. Adding or removing entries through it does not
                // touch flagsList, so changes should go through Add, AddRange, Remove and Clear.
                return entityList;
            }

            /// <summary>
            /// 部品図形のリストを取得する
            /// </summary>
            public List<uint> GetEntityIDList()
            {
                var targetList = new List<uint>();
                // Duplicate IDs are dropped, keeping the order of first occurrence: IDs 5, 3, 5
                // give 5, 3. The Contains check rescans the result for every entity.
                foreach (Entity entity in entityList)
                {
                    if (targetList.Contains(entity.ID) == false)
                        targetList.Add(entity.ID);
                }

                return targetList;
            }

            /// <summary>
            /// エントリを追加する
            /// </summary>
            /// <param name="entity"></param>
            public void Add(Entity entity)
            {
                entityList.Add(entity);
                // New entries start with flags 0, so both flags are false.
                flagsList.Add(0);
            }

            /// <summary>
            /// エントリを追加する
            /// </summary>
            /// <param name="entities"></param>
            public void AddRange(List<Entity> entities)
            {
                entityList.AddRange(entities);
                // Adds one zero flag per added entity, keeping both lists the same length.
                for (int i = 0; i < entities.Count; i++)
                {
                    flagsList.Add(0);
                }
            }

            /// <summary>
            /// エントリを削除する
            /// </summary>
            /// <param name="entity"></param>
            public void Remove(Entity entity)
            {
                // Removes only the first occurrence, together with its flag; an entity that is not
                // in the list is ignored.
                int index = entityList.IndexOf(entity);
                if (index < 0)
                    return;
                entityList.RemoveAt(index);
                flagsList.RemoveAt(index);
            }

            /// <summary>
            /// リストをクリアする
            /// </summary>
            public void Clear()
            {
                // Both lists are cleared together, so their indexes stay paired.
                entityList.Clear();
                flagsList.Clear();
            }
        }

        /// <summary>
        /// 見積書データを取り出すためのキー
        /// </summary>
        public class EstimateDataKey : IComparable
        {
            public string strItem;

            public EstimateDataKey(string item)
            {
                strItem = item;
            }

            /// <summary>
            /// 自分自身と指定されたオブジェクトを比較し、並び替え順序で自分自身が検索対象の前にあるか後にあるかに応じて、負の数、0、正の数のいずれかを示す数値を返します。
            /// </summary>
            /// <param name="obj">このインスタンスと比較するオブジェクト</param>
            public virtual int CompareTo(object obj)
            {
                // Any other object, including null, compares as equal (0).
                if (!(obj is EstimateDataKey dk))
                    return 0;
                // Sets the order of EstimateDataDictionary. Two keys for which this returns 0
                // count as the same key there.
                return StringConvert.CompareDivideNumber(this.strItem, dk.strItem);
            }

            public override string ToString()
            {
                return strItem;
            }
        }

        /// <summary>
        /// 建築分野の見積書データを取り出す辞書
        /// </summary>

        [System.Reflection.DefaultMember("Item")]
        public class EstimateDataDictionary : SortedDictionary<ValleLia.Commands.IFCdirect.Import.EstimateDataKey, List<uint>>
        {
        }
    }
}
