/*
 * Converts stored drawing data in numbered steps and picks the entities that searches act on. Each
 * numbered conversion has three entry points whose parameters differ (an open mode, new entities
 * with a loaded database, or new entities alone), and they mostly call the same worker methods
 * either on all matching entities of the database or on the new entities. The custom property step
 * renames categorized settings to new category names, then rewrites the custom properties of each
 * entity that still uses an old name. The joint steps refresh chained items, unlink measures and
 * shift or rebuild containers for a fixed list of part IDs, another step renames polygon meshes'
 * data per mesh, and the GUID step fills in missing GUIDs. Every GetSearchTargetEntities overload
 * ends in the private CheckTargetEntities, which filters by viewport, displayed layer and data
 * link settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValleLia;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using Measure = ValleLia.Entities.General.Measure;
using PolygonMesh = ValleLia.Entities.General.PolygonMesh;

namespace ValleLia.Commands
{
    /// <summary>
    /// コマンドクラス
    /// </summary>
    public abstract partial class Command
    {
        /// <summary>
        /// 仕様書／作成用帳票カスタムプロパティ設定　変換
        /// </summary>
        private void ConvertCustomPropertySetting0B010000()
        {
            // Maps each old full property name to the pair (new category name, property name); the
            // second loop may redirect the category, and the entity pass reads it to move values.
            Dictionary<string, Tuple<string, string>> changeSettings = new Dictionary<string, Tuple<string, string>>();
            Tuple<string, string> titleAndNameTuple = null;
            // Settings whose names change are held here, out of the collection, until the second
            // loop decides their final category and adds them back.
            List<CustomPropertySetting> listToAdd = new List<CustomPropertySetting>();
            // Holds each new category name once; it is the name list that GetUniqueName is given
            // when a category has to be replaced.
            List<string> cuctomCategoryNames = new List<string>();
            foreach (CustomPropertySetting settingToAdd in database.CustomPropertySettings)
            {
                // Only names that contain "__" carry a category part; every other setting stays
                // exactly as it is.
                if (!settingToAdd.PropertyName.Contains("__"))
                {
                    // カテゴリなしは対象外
                    continue;
                }
                // Item1 is the category title part of the old name and Item2 the property name;
                // only the title is turned into a category name.
                Tuple<string, string> item = CustomPropertySetting.ToCategoryTitleAndPropertyName(settingToAdd.PropertyName);
                string newCategoryName = CustomPropertySetting.ToCategoryNameFromCategoryTitle(item.Item1);
                // This reads the command's own CustomPropertySettings, not the database's; a
                // setting whose new category is already a key there is left in place and is not
                // recorded, so entities keep that property name.
                if (!CustomPropertySettings.ContainsKey(newCategoryName))
                {
                    changeSettings.Add(settingToAdd.PropertyName, new Tuple<string, string>(newCategoryName, item.Item2));
                    // The removal uses the setting's current category and name, so it has to run
                    // before SetPropertyName changes them.
                    database.CustomPropertySettings.Remove(settingToAdd.CategoryName, settingToAdd.PropertyName);
                    settingToAdd.SetPropertyName(newCategoryName, item.Item2);
                    // The old entry goes now and re-adding waits for the second loop. The foreach
                    // walks a snapshot of the collection, so the removal does not disturb it.
                    listToAdd.Add(settingToAdd);
                    if (!cuctomCategoryNames.Contains(settingToAdd.CategoryName))
                    {
                        cuctomCategoryNames.Add((settingToAdd.CategoryName));
                    }
                }
            }
            // Every moved setting is added back exactly once here, after its category has been
            // checked.
            foreach (CustomPropertySetting firstItem in listToAdd)
            {
                // When CheckNGCategory rejects the category, a replacement name is derived from it
                // and from the collected names before the setting is stored.
                if (CustomPropertySetting.CheckNGCategory(firstItem.CategoryName))
                {
                    string beforeCategoryName = firstItem.CategoryName;
                    firstItem.CategoryName = ValleLia.Math.StringConvert.GetUniqueName(firstItem.CategoryName, cuctomCategoryNames);
                    // The keys are copied to an array so the loop can overwrite dictionary values
                    // without enumerating Keys while the dictionary is being changed.
                    string[] keys = new string[changeSettings.Keys.Count];
                    changeSettings.Keys.CopyTo(keys, 0);
                    for (int index = 0; index < keys.Length; index++)
                    {
                        string key = keys[index];
                        // Every recorded rename that points at the rejected category is
                        // redirected, so entity properties land under the same category as the
                        // stored setting; two old names mapped to one rejected category both move.
                        if (changeSettings[key].Item1 == beforeCategoryName)
                        {
                            changeSettings[key] = new Tuple<string, string>(firstItem.CategoryName, changeSettings[key].Item2);
                        }
                    }
                }
                // Added only after any rename, so the stored category matches what changeSettings
                // will write into entities.
                database.CustomPropertySettings.Add(firstItem);
            }
            // Hands the updated settings collection to the settings entity once, after all
            // additions.
            GetCustomPropertySettingsEntity().SetCustomPropertySettings(database.CustomPropertySettings);
            // With no renamed settings there is nothing to rewrite, so the entity pass is skipped.
            if (changeSettings.Count >= 1)
            {
                DbEntities entities = FindEntities();
                foreach (DbEntity tmpEntity in entities)
                {
                    // Entries that are not Entity have no custom properties and are skipped.
                    Entity ent = tmpEntity as Entity;
                    if (ent == null)
                    {
                        continue;
                    }
                    bool isPropertyInOldName = false;
                    CustomProperties ent_props = ent.GetCustomProperties();
                    if (ent_props != null)
                    {
                        // Checks each old full name under the category key "UnCategorizedKey"; the
                        // first hit is enough, and entities with no hit keep their properties
                        // untouched.
                        foreach (string key in changeSettings.Keys)
                        {
                            if (ent_props.Contains("UnCategorizedKey", key))
                            {
                                isPropertyInOldName = true;
                                break;
                            }
                        }
                        if (!isPropertyInOldName)
                        {
                            continue;
                        }
                        // The entity's properties are rebuilt into a fresh collection that
                        // replaces the whole set, so a property is kept only if one of the
                        // branches below adds it.
                        CustomProperties newProps = new CustomProperties();
                        foreach (CustomPropertiesKey propKey in ent_props.Keys)
                        {
                            titleAndNameTuple = null;
                            // The lookup uses the key's PropertyName. Example: a property named
                            // "A__B" whose setting became category C and name "B" is copied under
                            // (C, "B") with its old value.
                            if (changeSettings.TryGetValue(propKey.PropertyName, out titleAndNameTuple))
                            {
                                // 変更対象
                                newProps.Remove(propKey.CategoryName, propKey.PropertyName);
                                newProps.Add(titleAndNameTuple.Item1, titleAndNameTuple.Item2, ent_props[propKey]);
                            }
                            else
                            {
                                // 変更対象外である
                                if (CustomPropertySettings.Contains(propKey.CategoryName, propKey.PropertyName))
                                {
                                    if (!newProps.Contains(propKey.CategoryName, propKey.PropertyName))
                                    {
                                        newProps.Add(propKey.CategoryName, propKey.PropertyName, ent_props[propKey]);
                                    }
                                }
                            }
                        }
                        // Replaces the entity's property set with the rebuilt one.
                        ent.SetCustomProperties(newProps);
                    }
                }
            }
            // GC.KeepAlive(this) keeps the command object reachable up to this point; the same
            // call closes most methods of this class.
            GC.KeepAlive(this);
            return;
        }

        #region 0C000007

        /// <summary>
        /// ジョイント構成部材変換(0C000007)
        /// </summary>
        /// <param name="openMode"></param>
        private void ConvertDrawing0C000007ForDatabaseConvert(DatabaseConvertOpenMode openMode)
        {
            // The container shift runs before the chained item rebuild, and each worker is given
            // its own FindEntities result over all Joint entities of the database.
            ConvertJointBasePoint0C000007(FindEntities(typeof(Joint)));
            ConvertJointChainedItem0C000007(FindEntities(typeof(Joint)));
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        ///  ジョイント構成部材変換(0C000007)
        /// </summary>
        /// <param name="newEntities"></param>
        /// <param name="loadDatabase"></param>
        private void ConvertDrawing0C000007ForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            // Acts on every Joint of the database; newEntities and loadDatabase are not read.
            ConvertJointBasePoint0C000007(FindEntities(typeof(Joint)));
            ConvertJointChainedItem0C000007(FindEntities(typeof(Joint)));
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ジョイント構成部材変換(0C000007) ライブラリ貼り付け
        /// </summary>
        /// <param name="newEntities"></param>
        private void ConvertDrawing0C000007ForLibraryPaste(DbEntities newEntities)
        {
            // Acts on every Joint of the database; newEntities is not read.
            ConvertJointBasePoint0C000007(FindEntities(typeof(Joint)));
            ConvertJointChainedItem0C000007(FindEntities(typeof(Joint)));
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ジョイントの Container ずれ変換
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertJointBasePoint0C000007(DbEntities entities)
        {
            // Maps each affected part ID to the factor by which the joint's Vector is scaled to
            // get its container offset; only an exact FullID_Original match is converted.
            Dictionary<string, double> convertingParts = new Dictionary<string, double>();
            // 2-01-01-05-002	ジョイント(傾斜管継手)	25×15
            convertingParts[@"GUID\2-01-01-06-014\130\25×15"] = 3;
            // 2-01-01-05-002	ジョイント(傾斜管継手)	30×15
            convertingParts[@"GUID\2-01-01-06-014\130\30×15"] = 3.5;
            // 2-01-01-05-002	ジョイント(傾斜管継手)	30×20
            convertingParts[@"GUID\2-01-01-06-014\130\30×20"] = 3.5;
            // 2-01-01-05-002	ジョイント(傾斜管継手)	40×15
            convertingParts[@"GUID\2-01-01-06-014\130\40×15"] = 4.5;
            // 2-01-01-05-002	ジョイント(傾斜管継手)	40×20
            convertingParts[@"GUID\2-01-01-06-014\130\40×20"] = 4.5;
            // 2-01-01-05-002	ジョイント(傾斜管継手)	40×25
            convertingParts[@"GUID\2-01-01-06-014\130\40×25"] = 4.5;
            // 2-01-01-05-002	ジョイント(傾斜管継手)	50×15
            convertingParts[@"GUID\2-01-01-06-014\130\50×15"] = 5;
            // 2-01-01-05-002	ジョイント(傾斜管継手)	50×20
            convertingParts[@"GUID\2-01-01-06-014\130\50×20"] = 5;
            // 2-01-01-05-002	ジョイント(傾斜管継手)	50×25
            convertingParts[@"GUID\2-01-01-06-014\130\50×25"] = 5;
            // 2-01-01-05-002	ジョイント(傾斜管継手)	60×15
            convertingParts[@"GUID\2-01-01-06-014\130\60×15"] = 7.07;
            // 2-01-01-05-002	ジョイント(傾斜管継手)	60×20
            convertingParts[@"GUID\2-01-01-06-014\130\60×20"] = 7.07;
            // 2-01-01-05-002	ジョイント(傾斜管継手)	60×25
            convertingParts[@"GUID\2-01-01-06-014\130\60×25"] = 7.08;
            // 2-01-01-05-002	ジョイント(傾斜管継手)	60×32
            convertingParts[@"GUID\2-01-01-06-014\130\60×32"] = 7.07;
            foreach (var entity in entities)
            {
                Joint ent = entity as Joint;
                // Entries that are not Joint, or whose original part ID is not listed, are left
                // unchanged.
                if (ent != null && convertingParts.ContainsKey(ent.PartsID.FullID_Original))
                {
                    // Chained item points are refreshed before links are cut and the container is
                    // moved.
                    ent.UpdateChainedItem_Point();
                    // Each linked entity that is a Measure drops its linkage items for this
                    // joint's ID; linked entities of other types and IDs that are not found are
                    // left alone.
                    var linkedList = ent.GetLinkedList();
                    if (linkedList != null)
                    {
                        foreach (var targetID in linkedList)
                        {
                            Measure targetEnt = FindEntity(targetID) as Measure;
                            if (targetEnt != null)
                            {
                                targetEnt.DeleteLinkageItems(ent.ID);
                            }
                        }
                    }
                    // A joint with no container gets the point refresh and unlinking but no shift.
                    Container c = ent.GetContainer();
                    if (c != null)
                    {
                        // 数値正常化の所は間違いなので、長手方向の寸法なので、差分はVectorになります
                        Point move = ent.Vector * convertingParts[ent.PartsID.FullID_Original];
                        c.MoveContainerNonRoute(ent, move);
                    }
                }
            }
            GC.KeepAlive(this);
            return;
        }

        private void ConvertJointChainedItem0C000007(DbEntities entities)
        {
            // Lists the same part IDs as the container shift; here only membership matters.
            List<string> convertingParts = new List<string>();
            // 2-01-01-05-002	ジョイント(傾斜管継手)	25×15
            convertingParts.Add(@"GUID\2-01-01-06-014\130\25×15");
            // 2-01-01-05-002	ジョイント(傾斜管継手)	30×15
            convertingParts.Add(@"GUID\2-01-01-06-014\130\30×15");
            // 2-01-01-05-002	ジョイント(傾斜管継手)	30×20
            convertingParts.Add(@"GUID\2-01-01-06-014\130\30×20");
            // 2-01-01-05-002	ジョイント(傾斜管継手)	40×15
            convertingParts.Add(@"GUID\2-01-01-06-014\130\40×15");
            // 2-01-01-05-002	ジョイント(傾斜管継手)	40×20
            convertingParts.Add(@"GUID\2-01-01-06-014\130\40×20");
            // 2-01-01-05-002	ジョイント(傾斜管継手)	40×25
            convertingParts.Add(@"GUID\2-01-01-06-014\130\40×25");
            // 2-01-01-05-002	ジョイント(傾斜管継手)	50×15
            convertingParts.Add(@"GUID\2-01-01-06-014\130\50×15");
            // 2-01-01-05-002	ジョイント(傾斜管継手)	50×20
            convertingParts.Add(@"GUID\2-01-01-06-014\130\50×20");
            // 2-01-01-05-002	ジョイント(傾斜管継手)	50×25
            convertingParts.Add(@"GUID\2-01-01-06-014\130\50×25");
            // 2-01-01-05-002	ジョイント(傾斜管継手)	60×15
            convertingParts.Add(@"GUID\2-01-01-06-014\130\60×15");
            // 2-01-01-05-002	ジョイント(傾斜管継手)	60×20
            convertingParts.Add(@"GUID\2-01-01-06-014\130\60×20");
            // 2-01-01-05-002	ジョイント(傾斜管継手)	60×25
            convertingParts.Add(@"GUID\2-01-01-06-014\130\60×25");
            // 2-01-01-05-002	ジョイント(傾斜管継手)	60×32
            convertingParts.Add(@"GUID\2-01-01-06-014\130\60×32");

            // Matching joints are gathered first so that each container is replaced once with all
            // of its joints.
            DbEntities jointEntities = new DbEntities();
            foreach (var entity in entities)
            {
                Joint ent = entity as Joint;
                if (ent != null && convertingParts.Contains(ent.PartsID.FullID_Original))
                {
                    if (convertingParts.Contains(ent.PartsID.FullID_Original))
                    {
                        ent.UpdateChainedItem_Point();
                    }
                    jointEntities.Add(ent);
                }
            }
            if (jointEntities.Count > 0)
            {
                // GetContainerEntities groups the gathered joints by container ID.
                Dictionary<uint, DbEntities> entityDic = Container.GetContainerEntities(jointEntities);
                foreach (uint containerID in entityDic.Keys)
                {
                    // A container ID that does not resolve to a Container is skipped and its
                    // joints are left as refreshed.
                    Container c = FindEntity(containerID) as Container;
                    if (c != null)
                    {
                        // ReplaceContainer receives only the joints of this container, with
                        // ChainedItem_MoveRouteLimit_Flag and false.
                        c.ReplaceContainer(entityDic[containerID], ContainerNode.WorkFlag.ChainedItem_MoveRouteLimit_Flag, false);
                    }
                }
            }
            GC.KeepAlive(this);
            return;
        }

        #endregion

        #region 0C000008

        /// <summary>
        /// ジョイントの ChainedItem 変換と PolygonMesh 非共有
        /// </summary>
        /// <param name="openMode"></param>
        private void ConvertDrawing0C000008ForDatabaseConvert(DatabaseConvertOpenMode openMode)
        {
            // The joint step covers every RectJoint of the database, and the mesh step covers
            // every PolygonMesh of the database.
            ConvertJointChainedItem0C000008(FindEntities(typeof(RectJoint)));
            ConverPolygonMesh0C000008(FindEntities(typeof(PolygonMesh)));
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ジョイントの ChainedItem 変換と PolygonMesh 非共有
        /// </summary>
        /// <param name="newEntities"></param>
        /// <param name="loadDatabase"></param>
        private void ConvertDrawing0C000008ForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            // The joint step still covers every RectJoint of the database, but only the new
            // entities go to the mesh step.
            ConvertJointChainedItem0C000008(FindEntities(typeof(RectJoint)));
            ConverPolygonMesh0C000008(newEntities);
            return;
        }

        /// <summary>
        /// ジョイントの ChainedItem 変換と PolygonMesh 非共有
        /// </summary>
        /// <param name="newEntities"></param>
        private void ConvertDrawing0C000008ForLibraryPaste(DbEntities newEntities)
        {
            ConvertJointChainedItem0C000008(FindEntities(typeof(RectJoint)));
            ConverPolygonMesh0C000008(newEntities);
            return;
        }

        /// <summary>
        /// ジョイントの ChainedItem 变换(0C000008)
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertJointChainedItem0C000008(DbEntities entities)
        {
            // RectJoint part IDs whose chained items are rebuilt; unlike the 0C000007 list, no
            // offset is tied to them.
            List<string> convertingParts = new List<string>();
            // 	2 - 06 - 02 - 01 - 22  I形ｼﾞｮｲﾝﾄ(60A用)	80A×80	80,110×80,110	 *****
            convertingParts.Add(@"GUID\2-06-02-01-022\113\80,110×80,110");
            // 	2 - 06 - 02 - 01 - 22  I形ｼﾞｮｲﾝﾄ(60A用)	80A×80	80,130×80,130	 *****
            convertingParts.Add(@"GUID\2-06-02-01-022\113\80,130×80,130");
            // 	2 - 06 - 02 - 01 - 22  I形ｼﾞｮｲﾝﾄ(60A用)	80A×80	80,145×80,145	 *****
            convertingParts.Add(@"GUID\2-06-02-01-022\113\80,145×80,145");
            // 	2 - 06 - 02 - 01 - 22  I形ｼﾞｮｲﾝﾄ(60A用)	80A×80	80,170×80,170	 *****
            convertingParts.Add(@"GUID\2-06-02-01-022\113\80,170×80,170");
            // 	2 - 06 - 02 - 01 - 22  I形ｼﾞｮｲﾝﾄ(60A用)	80A×80	80,205×80,205	 *****
            convertingParts.Add(@"GUID\2-06-02-01-022\113\80,205×80,205");
            // 	2 - 06 - 02 - 01 - 22  I形ｼﾞｮｲﾝﾄ(60A用)	80A×80	80,220×80,220	 *****
            convertingParts.Add(@"GUID\2-06-02-01-022\113\80,220×80,220");
            // 	2 - 06 - 02 - 01 - 22  I形ｼﾞｮｲﾝﾄ(60A用)	80A×80	80,260×80,260	 *****
            convertingParts.Add(@"GUID\2-06-02-01-022\113\80,260×80,260");
            // 	2 - 06 - 02 - 01 - 22  I形ｼﾞｮｲﾝﾄ(60A用)	80A×80	80,310×80,310	 *****
            convertingParts.Add(@"GUID\2-06-02-01-022\113\80,310×80,310");
            // 	2 - 06 - 02 - 01 - 22  I形ｼﾞｮｲﾝﾄ(60A用)	80A×80	80,370×80,370	 *****
            convertingParts.Add(@"GUID\2-06-02-01-022\113\80,370×80,370");

            DbEntities jointEntities = new DbEntities();
            foreach (var entity in entities)
            {
                RectJoint ent = entity as RectJoint;
                // Entries that are not RectJoint, or whose original part ID is not listed, are
                // ignored.
                if (ent != null && convertingParts.Contains(ent.PartsID.FullID_Original))
                {
                    if (convertingParts.Contains(ent.PartsID.FullID_Original))
                    {
                        ent.UpdateChainedItem_Point();
                    }
                    jointEntities.Add(ent);
                }
            }
            if (jointEntities.Count > 0)
            {
                // Groups the matching joints by container ID so each container is replaced once,
                // as in the Joint version.
                Dictionary<uint, DbEntities> entityDic = Container.GetContainerEntities(jointEntities);
                foreach (uint containerID in entityDic.Keys)
                {
                    Container c = FindEntity(containerID) as Container;
                    if (c != null)
                    {
                        c.ReplaceContainer(entityDic[containerID], ContainerNode.WorkFlag.ChainedItem_MoveRouteLimit_Flag, false);
                    }
                }
            }
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// PolygonMesh の非共有化
        /// </summary>
        /// <param name="entities"></param>
        private void ConverPolygonMesh0C000008(DbEntities entities)
        {
            // Any entity list can be passed in; entries that are not PolygonMesh are skipped.
            foreach (var entity in entities)
            {
                PolygonMesh ent = entity as PolygonMesh;
                if (ent == null)
                {
                    continue;
                }
                // Each mesh carries out its own 0C000008 conversion; this loop only picks out the
                // meshes.
                ent.EntityConvert0C000008();
            }
            GC.KeepAlive(this);
            return;
        }

        #endregion

        #region 0C000009

        /// <summary>
        /// ジョイントの Container ずれ変換
        /// </summary>
        /// <param name="openMode"></param>
        private void ConvertDrawing0C000009ForDatabaseConvert(DatabaseConvertOpenMode openMode)
        {
            // This step only shifts containers for RectJoint parts; there is no chained item
            // rebuild.
            ConvertJointBasePoint0C000009(FindEntities(typeof(RectJoint)));
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        ///  ジョイントの Container ずれ変換
        /// </summary>
        /// <param name="newEntities"></param>
        /// <param name="loadDatabase"></param>
        private void ConvertDrawing0C000009ForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            // Acts on every RectJoint of the database; newEntities and loadDatabase are not read.
            ConvertJointBasePoint0C000009(FindEntities(typeof(RectJoint)));
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ジョイントの Container ずれ変換
        /// </summary>
        /// <param name="newEntities"></param>
        private void ConvertDrawing0C000009ForLibraryPaste(DbEntities newEntities)
        {
            // Acts on every RectJoint of the database; newEntities is not read.
            ConvertJointBasePoint0C000009(FindEntities(typeof(RectJoint)));
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ジョイントの Container ずれ変換
        /// </summary>
        /// <param name="entities"></param>
        private void ConvertJointBasePoint0C000009(DbEntities entities)
        {
            // Only two part IDs are converted, each with factor 10.
            Dictionary<string, double> convertingParts = new Dictionary<string, double>();
            // 	2 - 06 - 02 - 01 - 24  I形ｼﾞｮｲﾝﾄ(80A用)	100A×100	80,130×80,130	
            convertingParts[@"GUID\2-06-02-01-024\113\80,130×80,130"] = 10;
            // 	2 - 06 - 02 - 01 - 24  I形ｼﾞｮｲﾝﾄ(80A用)	100A×100	80,145×80,145	
            convertingParts[@"GUID\2-06-02-01-024\113\80,145×80,145"] = 10;
            foreach (var entity in entities)
            {
                RectJoint ent = entity as RectJoint;
                if (ent != null && convertingParts.ContainsKey(ent.PartsID.FullID_Original))
                {
                    // Same order as the Joint version: refresh chained item points, unlink
                    // measures, then shift the container.
                    ent.UpdateChainedItem_Point();
                    var linkedList = ent.GetLinkedList();
                    if (linkedList != null)
                    {
                        foreach (var targetID in linkedList)
                        {
                            Measure targetEnt = FindEntity(targetID) as Measure;
                            if (targetEnt != null)
                            {
                                targetEnt.DeleteLinkageItems(ent.ID);
                            }
                        }
                    }
                    Container c = ent.GetContainer();
                    if (c != null)
                    {
                        // 数値正常化の所は間違いなので、Y方向の寸法なので、差分はYVectorになります
                        Point move = ent.YVector * convertingParts[ent.PartsID.FullID_Original];
                        c.MoveContainerNonRoute(ent, move);
                    }
                }
            }
            GC.KeepAlive(this);
            return;
        }

        #endregion

        #region 0C00000B コード変換

        /// <summary>
        /// GUID 追加
        /// </summary>
        /// <param name="openMode"></param>
        private void ConvertDrawing0C00000BForDatabaseConvert(DatabaseConvertOpenMode openMode)
        {
            // Opening a database converts all of its entities, while composite and paste convert
            // only the new ones.
            ConvertGUID0C00000B(FindEntities());
        }

        /// <summary>
        ///  GUID 追加
        /// </summary>
        /// <param name="newEntities"></param>
        /// <param name="loadDatabase"></param>
        private void ConvertDrawing0C00000BForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            ConvertGUID0C00000B(newEntities);
        }

        /// <summary>
        ///  GUID 追加
        /// </summary>
        /// <param name="newEntities"></param>
        private void ConvertDrawing0C00000BForLibraryPaste(DbEntities newEntities)
        {
            ConvertGUID0C00000B(newEntities);
        }

        private void ConvertGUID0C00000B(DbEntities entities)
        {
            // Entity の数が多いので、この処理は Addin の処理では間に合わないため、
            // Command 実行中に強制的に変更している
            string guid = null;
            // Only entities that allow a GUID and have none, null or empty, get one, so entities
            // that already have a GUID keep it on a second run.
            foreach (DbEntity entity in entities)
            {
                if (entity.EnableGUID && string.IsNullOrEmpty(entity.GUID))
                {
                    // Backup(true) is called on the entity before its GUID is assigned.
                    entity.Backup(true);
                    guid = "";
                    // UuidToGuid writes its result into guid through ref; when it returns false
                    // the GUID is set to empty, so that entity meets the same test on a later run.
                    if (ValleLia.Math.StringConvert.UuidToGuid(Guid.NewGuid(), ref guid))
                    {
                        entity.GUID = guid;
                    }
                    else
                    {
                        entity.GUID = "";
                    }
                }
            }
            GC.KeepAlive(this);
        }

        #endregion

        /// <summary>
        /// 翻訳文字列を取得する。
        /// </summary>
        /// <param name="key">翻訳前の日本文字。</param>
        /// <returns>翻訳文字列。</returns>
        protected
            string GetTranslateText(
                string key,
                SpotPartsTreeLanguage language)
        {
            // 言語としてキーを取得する
            const string VL_KEY = "CommandsTranslate";

            ValueList vl;
            // Looks up the "CommandsTranslate" value list among the value lists of the given
            // language.
            vl = Application.get_ValueLists(language)[VL_KEY];

            // When the language has no such list the caller gets null instead of a translation.
            if (vl == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            // 文字列を文字列に置き換える
            string result = vl.get_ValueOfName(key);
            GC.KeepAlive(this);
            return result;
            
        }

        /// <summary>
        /// 部材サブセットの言語パックが入っているかどうかをチェックする
        /// </summary>
        /// <returns>部材サブセットの言語パックが入っているかどうか</returns>
        protected
          bool CheckPartsSubsetLanguage(
            DbEntities subsets
            )
        {
            // パラメーターチェック
            if (subsets == null || subsets.Count == 0)
            {
                GC.KeepAlive(this);
                return true;
            }

            foreach (var entity in subsets)
            {
                ValleLia.Entities.Facility.PartsSubSet subset = entity as ValleLia.Entities.Facility.PartsSubSet;
                // Entries that are not PartsSubSet, and electric subsets, are not checked.
                if (subset != null && subset.IsElectric() == false)
                {
                    // The pipe language is checked first and then the joint language; the first
                    // subset that lacks either pack ends the check with false, and the debug
                    // message is written only when Application.Debug is set.
                    if (!Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack(subset.GetPipeLanguage()))
                    {
                        if (Application.Debug)
                        {
                            Application.Message.Debug(
                                string.Format("(debug)部材パックの入っていない材料サブセットは{0}(ID:{1})です。",
                                subset.Name,
                                subset.ID)
                            );
                        }
                        GC.KeepAlive(this);
                        return false;
                    }
                    if (!Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack(subset.GetJointLanguage()))
                    {
                        if (Application.Debug)
                        {
                            Application.Message.Debug(
                                string.Format("(debug)部材パックの入っていない材料サブセットは{0}(ID:{1})です。",
                                subset.Name,
                                subset.ID)
                            );
                        }
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                else
                {
                    continue;
                }
            }

            // 正常
            GC.KeepAlive(this);
            // Reached only when every non-electric subset has both packs enabled.
            return true;
        }


        /// <summary>
        /// 対象行の Ｅｎｉｔｙが指定Ｅｎｉｔｙであるかをチェックする。
        /// </summary>
        /// <param name="entities">データベースに登録されたコマンドの対象行となるＥｎｉｔｙ群</param>
        /// <param name="isComparison">取得したいＥｎｉｔｙが同値ならDotCAD.Entities.Entity が不許可。ＥｎｔｉｔｙがＮＵＬＬでも不許可</param>
        /// <param name="checkTargetEntity">コマンド機能で設定したＥｎｉｔｙ系以外のＥｎｉｔｙを検索。 true で リンクリストから リンクリスト要素であるＥｎｉｔｙ系のＥｎｉｔｙを検索</param>
        /// <param name="dataLinkTarget">指定リンク先Ｅｎｉｔｙ情報</param>
        /// <returns></returns>
        public
        DbEntities CheckTargetEntities(
            DbEntities entities,
            bool isComparison,
            bool checkTargetEntity,
            DataLinkTarget dataLinkTarget,
            bool markerBulkPlacementTarget,
            bool cutOutDocumentTarget)
        {
            // Forwards every argument and marks the call as not from a script.
            return CheckTargetEntities(
                entities,
                isComparison,
                checkTargetEntity,
                dataLinkTarget,
                markerBulkPlacementTarget,
                cutOutDocumentTarget,
                false);
        }
        public
          DbEntities GetSearchTargetEntities(
            DbEntities entities,
            bool isComparison,
            bool checkTargetEntity,
            bool markerBulkPlacementTarget,
            bool cutOutDocumentTarget)
        {
            // Passes no data link target, so data link filtering is off.
            return CheckTargetEntities(
                entities,
                isComparison,
                checkTargetEntity,
                null,
                markerBulkPlacementTarget,
                cutOutDocumentTarget,
                false);
        }
        public
            DbEntities GetSearchTargetEntities(
              DbEntities entities,
              bool isComparison,
              bool checkTargetEntity,
              bool markerBulkPlacementTarget)
        {
            // Passes no data link target and false for the cut-out document flag.
            return CheckTargetEntities(
                entities,
                isComparison,
                checkTargetEntity,
                null,
                markerBulkPlacementTarget,
                false,
                false);
        }

        public
        DbEntities GetSearchTargetEntities(
            DbEntities entities,
            bool isComparison,
            DataLinkTarget dataLinkTarget)
        {
            // 1. 全てのＥｎｔｉｔｙを選択範囲にする
            // 2. MarkerBulkPlacement での実行を対象外にする
            // 3. CutOutDocument での実行を対象外にする

            DbEntities entitiesToLink = new DbEntities();
            // Copies the entities into a new collection before filtering; a null entities argument
            // fails here instead of reaching the null check in CheckTargetEntities.
            foreach (DbEntity tmpEntity in entities)
            {
                entitiesToLink.Add(tmpEntity);
            }

            GC.KeepAlive(this);
            // Always filters by displayed layers and applies the given data link target.
            return CheckTargetEntities(
                entitiesToLink,
                isComparison,
                true,
                dataLinkTarget,
                false,
                false,
                false);
        }

        /// <summary>
        ///  本コマンド外CheckTargetEntitiesのための関数
        /// </summary>
        /// <param name="isComparison"></param>
        /// <param name="dataLinkTarget"></param>
        /// <returns></returns>
        public
        DbEntities GetSearchTargetEntities(
            bool isComparison,
            DataLinkTarget dataLinkTarget)
        {
            // Starts from every Entity-type entity of the command's database.
            DbEntities tmpEntities = database.FindEntities(typeof(Entity));
            GC.KeepAlive(this);

            DbEntities addEntities = CheckTargetEntities(
                tmpEntities,
                isComparison,
                true,
                dataLinkTarget,
                false,
                false,
                false);
            GC.KeepAlive(this);
            return addEntities;
        }

        /// <summary>
        /// 対象行の Ｅｎｉｔｙが指定Ｅｎｉｔｙであるかをチェックする。
        /// </summary>
        /// <param name="entities">データベースに登録されたコマンドの対象行となるＥｎｉｔｙ群</param>
        /// <param name="isComparison">取得したいＥｎｉｔｙが同値ならDotCAD.Entities.Entity が不許可。ＥｎｔｉｔｙがＮＵＬＬでも不許可</param>
        /// <returns></returns>
        public
        DbEntities GetSearchTargetEntities(
            DbEntities entities,
            bool isComparison,
            bool checkTargetEntity)
        {
            // 1. 全てのＥｎｔｉｔｙを選択範囲にする

            DbEntities entitiesToLink = new DbEntities();
            foreach (DbEntity tmpEntity in entities)
            {
                entitiesToLink.Add(tmpEntity);
            }
            GC.KeepAlive(this);

            return CheckTargetEntities(
                entitiesToLink,
                isComparison,
                checkTargetEntity,
                null,
                false,
                false,
                false
                );
        }

        /// <summary>
        /// 本コマンド外CheckTargetEntitiesのための関数
        /// </summary>
        /// <param name="isComparison"></param>
        /// <returns></returns>
        public
        DbEntities GetSearchTargetEntities(
            DbEntities entities,
            bool isComparison)
        {
            // Defaults checkTargetEntity to true, so layers that are not displayed are filtered
            // out.
            return GetSearchTargetEntities(entities, isComparison, true);
        }

        /// <summary>
        /// 本コマンド外CheckTargetEntitiesのための関数
        /// </summary>
        /// <param name="isComparison"></param>
        /// <returns></returns>
        public
        DbEntities GetSearchTargetEntities(
            bool isComparison)
        {
            // Same as the overload with a data link target, but with none, so only viewport and
            // layer filters apply.
            DbEntities tmpEntities = database.FindEntities(typeof(Entity));
            GC.KeepAlive(this);

            DbEntities addEntities = CheckTargetEntities(
                tmpEntities,
                isComparison,
                true,
                null,
                false,
                false,
                false);
            GC.KeepAlive(this);
            return addEntities;
        }

        /// <summary>
        /// 対象行の Ｅｎｉｔｙが指定Ｅｎｉｔｙであるかをチェックする。
        /// </summary>
        /// <param name="entities">データベースに登録されたコマンドの対象行となるＥｎｉｔｙ群</param>
        /// <param name="isComparison">取得したいＥｎｉｔｙが同値ならDotCAD.Entities.Entity が不許可。ＥｎｔｉｔｙがＮＵＬＬでも不許可</param>
        /// <returns></returns>
        public
        DbEntities GetSearchTargetEntitiesForScript(
            DbEntities entities,
            bool isComparison,
            bool checkTargetEntity)
        {
            // 1. 全てのＥｎｔｉｔｙを選択範囲にする

            DbEntities entitiesToLink = new DbEntities();
            foreach (DbEntity tmpEntity in entities)
            {
                entitiesToLink.Add(tmpEntity);
            }
            GC.KeepAlive(this);

            // The only caller that passes true for fromScript.
            return CheckTargetEntities(
                entitiesToLink,
                isComparison,
                checkTargetEntity,
                null,
                false,
                false,
                true// Script から呼ばれているのを「true」
                );
        }

        /// <summary>
        /// The search targets among entities: drawing elements (Entity) only. removeViewportOnly
        /// (isComparison) drops the elements that belong to a viewport, since a comparison sees
        /// the model only; removeInvisible (checkTargetEntity) drops those on a layer that the
        /// drawing does not display; a dataLinkTarget drops the elements of its disabled floors,
        /// layers ("externalID.layerID") and element categories (the first one or two parts of
        /// the entity info's key), and those of referenced drawings unless IsExternal. The
        /// marker bulk placement, cut-out document and script callers get the same rules.
        /// </summary>
        DbEntities CheckTargetEntities(
            DbEntities entities,
            bool isComparison,
            bool checkTargetEntity,
            DataLinkTarget dataLinkTarget,
            bool markerBulkPlacementTarget,
            bool cutOutDocumentTarget,
            bool fromScript)
        {
            DbEntities result = new DbEntities();
            // A null collection gives an empty result rather than an exception.
            if (entities == null)
            {
                return result;
            }
            // The result keeps the input order and holds only entries that pass every active
            // filter.
            foreach (DbEntity dbEntity in entities)
            {
                Entity entity = dbEntity as Entity;
                if (entity == null)
                {
                    continue;
                }
                // Only a CommonEntity with a non-empty ViewportName is dropped; other Entity types
                // pass this filter even when isComparison is true.
                if (isComparison && dbEntity is CommonEntity commonEntity && !string.IsNullOrEmpty(commonEntity.ViewportName))
                {
                    continue;
                }
                if (checkTargetEntity)
                {
                    // Uses the entity's own database, or the command's when it has none; a null
                    // LayerMask means no layer filtering.
                    Database entityDatabase = entity.Database ?? this.database;
                    if (entityDatabase.LayerMask != null && !entityDatabase.LayerMask.get_Display(entity.LayerID))
                    {
                        continue;
                    }
                }
                if (dataLinkTarget != null && !IsDataLinkTarget(entity, dataLinkTarget))
                {
                    continue;
                }
                result.Add(entity);
            }
            GC.KeepAlive(this);
            return result;
        }

        private bool IsDataLinkTarget(Entity entity, DataLinkTarget dataLinkTarget)
        {
            // An entity whose Database is set and is not the command's is rejected unless
            // IsExternal is true; an entity with a null Database counts as belonging to this
            // drawing.
            if (!dataLinkTarget.IsExternal && entity.Database != null && entity.Database != this.database)
            {
                return false;
            }
            IBaseFloorName floorEntity = entity as IBaseFloorName;
            // Only entities that implement IBaseFloorName are checked against the disabled floors.
            if (floorEntity != null && dataLinkTarget.DisableFloor.Contains(floorEntity.BaseFloorName))
            {
                return false;
            }
            // Worked example: ExternalID 3 and LayerID 5 give the key "3.5", which must not be in
            // DisableLayer.
            if (dataLinkTarget.DisableLayer.Contains(entity.ExternalID + "." + entity.LayerID))
            {
                return false;
            }
            // With no EntityInfos, or no info for this entity type, the category check is skipped
            // and the entity can still pass.
            EntityInfo info = Application.EntityInfos != null ? Application.EntityInfos[entity.EntityType] : null;
            if (info != null && !string.IsNullOrEmpty(info.FullKey))
            {
                // Worked example: a FullKey "a.b.c" is checked as "a" and as "a.b"; a key with no
                // dot is checked only as itself.
                string[] parts = info.FullKey.Split('.');
                if (dataLinkTarget.DisableEntity.Contains(parts[0])
                    || (parts.Length > 1 && dataLinkTarget.DisableEntity.Contains(parts[0] + "." + parts[1])))
                {
                    return false;
                }
            }
            // Reached only when no floor, layer, category or external rule rejected the entity.
            return true;
        }
    }
}
