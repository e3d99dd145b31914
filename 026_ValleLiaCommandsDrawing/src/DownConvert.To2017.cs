/*
 * Deletes drawing content that has no counterpart in the down-converted format and rewrites some
 * values that do. Most steps use one pattern: find entities by type, filter them by a property or
 * an exact EntityType string, add the matches to a DbEntities batch, and pass the batch to one
 * DeleteEntities call after the loop. Card board ducts and flexible pipes need a set order:
 * purposes and layers that point at the doomed subsets or purposes are repointed to a replacement
 * ID before those entities are deleted. Other steps convert hatches into lines and points, flatten
 * scene tabs into scene names, and drop embedded external references by index.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BeamPenetrationArea = ValleLia.Entities.Architecture.BeamPenetrationArea;
using ElectricWireManagementInfos = ValleLia.Entities.Facility.ElectricWireManagementInfos;

namespace ValleLia.Commands.Drawing
{
    public partial class DownConvert : Command
    {
        /// <summary>
        /// らせんダクトからモデル要素のらせんダクトを削除する
        /// </summary>
        private void DeleteSpiralDuctParts()
        {
            // Matches are only gathered here; nothing is deleted until the single DeleteEntities
            // call after both loops.
            ValleLia.Databases.DbEntities dbEntities = new ValleLia.Databases.DbEntities();

            //AirVolume削除

            var airvolumes = this.FindEntities(typeof(AirVolume));

            // Each result is cast with as and skipped when the cast fails, so only real AirVolume
            // instances are checked.
            foreach (Databases.DbEntity entity in airvolumes)
            {
                AirVolume volume = entity as AirVolume;
                if (volume == null) continue;
                // Only air volumes flagged as spiral duct circle type are queued; all others stay.
                if (volume.IsSpiralDuctCircleType)
                {
                    dbEntities.Add(entity);
                }
            }

            //シレントエルボ削除

            var elbows = this.FindEntities(typeof(SilentElbow));

            foreach (Databases.DbEntity entity in elbows)
            {
                SilentElbow elbow = entity as SilentElbow;
                if (elbow == null) continue;
                // Only elbows whose ShapeType is Rectangle are queued; elbows of any other shape
                // are kept.
                if (elbow.ShapeType == SilentElbow.ElbowType.Rectangle)
                {
                    dbEntities.Add(entity);
                }
            }

            // One delete covers both the air volumes and the elbows gathered above.
            this.DeleteEntities(dbEntities); //らせんダクトの参考要素の削除

        }

        /// <summary>
        /// スペースにリンクされた配線ルート情報文字を削除
        /// </summary>
        private void DeleteRouteInfomationTextBySpace()
        {
            ValleLia.Databases.DbEntities dbEntities = new ValleLia.Databases.DbEntities();

            var texts = this.FindEntities(typeof(RouteInfomationText));

            foreach (Databases.DbEntity text in texts)
            {
                // A text is queued when any of its linkage items resolves to a Zone, and break
                // stops at the first such link so the same text is not added to the batch twice.
                foreach (Databases.LinkageItem item in text.GetLinkageItems())
                {
                    // A link whose ID finds no entity gives null and is skipped by the check
                    // below.
                    Databases.DbEntity spaceEntity = this.FindEntity(item.ID);
                    // The exact type comparison matches Zone itself only; an entity of a type
                    // derived from Zone would not count, unlike an is test.
                    if (spaceEntity != null && spaceEntity.GetType() == typeof(Zone))
                    {
                        dbEntities.Add(text);
                        break;
                    }
                }
            }

            this.DeleteEntities(dbEntities); //配線ルート情報文字の削除

        }

        /// <summary>
        /// Deletes zones whose EntityType is exactly the room string, then removes the "___ROOM___"
        /// entry from the zone setting entity so the setting no longer lists that kind.
        /// </summary>
        private void DeleteRoom()
        {
            ValleLia.Databases.DbEntities dbEntities = new ValleLia.Databases.DbEntities();

            var spaces = this.FindEntities(typeof(Zone));

            foreach ( Databases.DbEntity space in spaces)
            {
                const string ROOM = "General.Zone.Room";
                // The comparison is an exact, case-sensitive string match, so other Zone kinds are
                // left in place.
                if ( space.EntityType == ROOM ) dbEntities.Add(space);
            }

            this.DeleteEntities(dbEntities); //スペース参考要素の削除

            // If the drawing has no ZoneSetting entity, the room entry is left as it is and only
            // the zone deletion above takes effect.
            var zoneSetting = this.FindEntity( typeof(ValleLia.Entities.General.ZoneSetting)) as ValleLia.Entities.General.ZoneSetting;

            if( zoneSetting != null)
            {
                // The current setting is cloned from the ZoneSetting property, edited, and then
                // stored in the entity through Set, rather than edited in place.
                var setting = this.ZoneSetting.Clone();
                setting.Remove( "___ROOM___");
                zoneSetting.Set( setting);
            }

            // GC.KeepAlive(this) keeps this command object reachable by the garbage collector up
            // to this point.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 注記付きの符号書き参考線を削除
        /// </summary>
        private void DeleteArticleMarkWithNote()
        {
            ValleLia.Databases.DbEntities dbEntities = new ValleLia.Databases.DbEntities();

            var markLists = this.FindEntities(typeof(ArticleMarkList));

            foreach (Databases.DbEntity markList in markLists)
            {
                var marks = markList as ArticleMarkList;

                if (marks == null) continue;

                // Whole mark lists are removed when their note column is enabled; lists without
                // one are kept.
                if (marks.IsNoteColumnEnabled)
                {
                    dbEntities.Add(markList);
                }
            }

            this.DeleteEntities(dbEntities); //符号書き参考線の削除

        }

        /// <summary>
        /// スピーカの参考要素を削除
        /// </summary>
        private void DeleteSpeaker()
        {
            ValleLia.Databases.DbEntities dbEntities = new ValleLia.Databases.DbEntities();

            // Machine entities of every kind are returned here, and the EntityType string picks
            // out the speakers; pipe traps, wire symbols and pipe covers are filtered the same way
            // elsewhere.
            var speakers = this.FindEntities(typeof(Machine));

            foreach (Databases.DbEntity item in speakers)
            {
                const string SPEAKER = "Facility.Machine.Speaker";
                if (item.EntityType == SPEAKER) dbEntities.Add(item);
            }

            this.DeleteEntities(dbEntities);
        }

        /// <summary>
        /// 電線記号の参考要素を削除
        /// </summary>
        private void DeleteElectricWireSymbol()
        {
            ValleLia.Databases.DbEntities dbEntities = new ValleLia.Databases.DbEntities();

            // Despite its name, this collection holds all Machine entities; only those whose
            // EntityType is the wire-symbol string are queued.
            var speakers = this.FindEntities(typeof(Machine));

            foreach (Databases.DbEntity item in speakers)
            {
                const string ELECTRICWIRESYMBOL = "Facility.Machine.ElectricWireSymbol";
                if (item.EntityType == ELECTRICWIRESYMBOL) dbEntities.Add(item);
            }

            this.DeleteEntities(dbEntities);
        }

        /// <summary>
        /// ブリンク区画全体を示す文字を削除
        /// </summary>
        private void DeleteBlinkPartitionText()
        {
            ValleLia.Databases.DbEntities dbEntities = new ValleLia.Databases.DbEntities();

            var texts = this.FindEntities(typeof(RouteInfomationText));

            foreach (Databases.DbEntity text in texts)
            {
                const string BLINKPARTITIONTEXT = "Facility.RouteInfomationText.BlinkPartitionText";
                // Only texts of the blink partition kind are queued; other route information texts
                // stay, apart from those removed by the methods that look at zone links or the
                // wiring length kind.
                if (text.EntityType == BLINKPARTITIONTEXT) dbEntities.Add(text);
            }

            this.DeleteEntities(dbEntities);
        }

        /// <summary>
        /// リップ溝形鋼の参考要素を削除
        /// </summary>
        private void DeleteSteelOfLipType()
        {
            // No filter is applied: every SteelOfLipType entity found is deleted.
            var list = this.FindEntities(typeof(SteelOfLipType));
            this.DeleteEntities(list);
        }

        /// <summary>
        /// V.Uスリーブを削除
        /// </summary>
        private void DeleteSleeveVU()
        {
            ValleLia.Databases.DbEntities dbEntities = new ValleLia.Databases.DbEntities();

            var sleeves = this.FindEntities(typeof(SleeveCylinder));

            foreach ( Databases.DbEntity entity in sleeves)
            {
                var sleeve = entity as SleeveCylinder;
                if (sleeve == null) continue;

                // Only sleeves of type VU are queued; every other cylinder sleeve type is kept.
                if( sleeve.SleeveType == SleeveTypeCylinder.VU)
                {
                    dbEntities.Add(entity);
                }
            }

            this.DeleteEntities(dbEntities); //スリーブの削除

        }

        /// <summary>
        /// LGS参考要素を削除する
        /// </summary>

        private void DeleteLGS()
        {
            ValleLia.Databases.DbEntities dbEntities = new ValleLia.Databases.DbEntities();


            // The seven light gauge steel types are each found and added to one batch, so they are
            // all removed by a single delete.
            var lgss = this.FindEntities(typeof(LightGaugeSteelOfAntiVibrarionType));
            dbEntities.Add(lgss);

            lgss = this.FindEntities(typeof(LightGaugeSteelOfCChannelType));
            dbEntities.Add(lgss);

            lgss = this.FindEntities(typeof(LightGaugeSteelOfRunnerType));
            dbEntities.Add(lgss);

            lgss = this.FindEntities(typeof(LightGaugeSteelOfSBarType));
            dbEntities.Add(lgss);

            lgss = this.FindEntities(typeof(LightGaugeSteelOfSStudType));
            dbEntities.Add(lgss);

            lgss = this.FindEntities(typeof(LightGaugeSteelOfStudType));
            dbEntities.Add(lgss);

            lgss = this.FindEntities(typeof(LightGaugeSteelOfWBarType));
            dbEntities.Add(lgss);

            this.DeleteEntities(dbEntities);

        }

        /// <summary>
        /// バイパス用途名称を「その他のダクト」用途名称に変換する
        /// </summary>
        private void ConvertBypassPurpose()
        {
            var purposes = this.FindEntities(typeof(Purpose));

            // Purposes are edited in place here and none is deleted; IDs that refer to them stay
            // valid.
            foreach (Databases.DbEntity entity in purposes)
            {
                var item = entity as Purpose;
                if (item == null) continue;

                string BYPASS = "バイパス";
                string OTHER_DUCT = "その他のダクト";

                // The match is exact, so a purpose name that only contains the bypass text is left
                // unchanged.
                if (item.PurposeType == BYPASS)
                {
                    item.PurposeType = OTHER_DUCT;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// XREFを1回切りしているとき、XREF参照情報から参照情報を削除する
        /// </summary>
        private void DeleteEmbedExternalReference()
        {
            // Indices are collected first and removed afterwards, so the list is never shortened
            // while the first loop still walks it.
            List<int> removeIndexs = new List<int>();

            for (int i = 0; i < this.ExternalReferenceSetting.Count; i++)
            {
                var item = this.ExternalReferenceSetting[i];
                if (item != null)
                {
                    // Null slots are skipped; only items marked IsEmbed are recorded.
                    if (item.IsEmbed) removeIndexs.Add(i);
                }
            }

            // Removal runs from the highest index down so that earlier indices stay valid. For
            // example, with indices [1, 3] in five items, removing 3 first leaves item 1 where it
            // was; removing 1 first would shift the old item 3 down to index 2.
            for(int i = removeIndexs.Count - 1; i >= 0; i -- )
            {
                int index = removeIndexs[i];
                this.ExternalReferenceSetting.Remove(index);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 1回切りしている参照があるかどうか
        /// </summary>
        /// <returns></returns>
        private Boolean ContainsEmbedExternalReference()
        {
            // The loop returns true at the first embedded item, and GC.KeepAlive is called on both
            // exit paths.
            foreach (ValleLia.Tools.ExternalReferenceSetting.Item item in this.ExternalReferenceSetting)
            {
                if (item.IsEmbed)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }


        /// <summary>
        /// 段ボールダクトをモデル要素の共板ダクト(低圧) 亜鉛鉄板に変更
        /// 但し該当ダクトが存在しないときは削除
        /// </summary>
        private void DeleteCardBoardDuct()
        {
            PartsSubSet partsSubSet;
            // targetIds collects the IDs of card board subsets so that purposes and layers can be
            // repointed before the subsets are deleted.
            UInt32Collection targetIds = new UInt32Collection();

            DbEntities dbEntities = new DbEntities();

            // First pass: every facility entity that reports being a card board duct is queued for
            // deletion.
            foreach (DbEntity entity in this.Entities)
            {
                FacilityEntity fe = entity as FacilityEntity;
                if (fe == null) continue;

                if (fe.IsCardboardDuct() == true) dbEntities.Add(fe);
            }

            // id holds the replacement subset ID; 0 means none has been found or created yet.
            UInt32 id = 0;

            targetIds = new UInt32Collection();
            foreach (Databases.DbEntity entity in this.FindEntities(typeof(PartsSubSet)))
            {
                partsSubSet = entity as PartsSubSet;
                if (partsSubSet == null) continue;



                // Rectangular and polygon card board subsets both count; each one's ID is recorded
                // for the remap and the subset itself is queued.
                if (partsSubSet.IsRectCardboardDuct() == true || partsSubSet.IsPolygonCardboardDuct() == true)
                {
                    {
                        targetIds.Add(partsSubSet.ID);
                        dbEntities.Add(partsSubSet);
                    }
                }
                // While id is still 0, a subset whose first pipe is a rectangular metal duct
                // becomes the replacement; once id is set, later subsets are not checked again.
                if (id == 0)
                {
                    if (partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0 && partsSubSet.Pipes[0] != null) //先頭の配管材料で決める
                    {
                        if (partsSubSet.Pipes[0].IsRectMetalDuct())
                        {
                            id = partsSubSet.ID;
                        }
                    }
                    else
                    {
                        //サブセットパーツが存在しない
                    }
                }
            }

            // When no suitable subset exists, the default subset definitions are loaded from
            // PartsSubSetInfos.dat in the local data directory and a new subset is created from
            // the named entry. If that key is missing, id stays 0.
            if (id == 0)
            {
                PartsSubSetCreateItem partsSubSetCreateItem = new PartsSubSetCreateItem();
                const String PARTSSUBSETINFOS_FILENAME = "PartsSubSetInfos.dat";

                partsSubSetCreateItem.Load(ValleLia.Application.Directories.DefaultLocalDataFiles + PARTSSUBSETINFOS_FILENAME);
                if (partsSubSetCreateItem.PartsSubSetInfos.Infos.ContainsKey("共板ダクト(低圧) 亜鉛鉄板"))
                {
                    PartsSubSet Instance = CreateEntity(typeof(PartsSubSet)) as PartsSubSet;
                    Instance.SetPartsSubSetInfo(partsSubSetCreateItem.PartsSubSetInfos.Infos["共板ダクト(低圧) 亜鉛鉄板"]);
                    id = Instance.ID;
                }
            }

            // Repointing happens only when card board subsets were found. For example, with
            // targetIds {12, 15} and id 7, a purpose or layer whose subset ID is 15 is set to 7;
            // if id stayed 0, those references become 0.
            if (targetIds.Count != 0) //該当サブセットがあった場合
            {
                foreach (Databases.DbEntity entity in this.FindEntities(typeof(Purpose)))
                {
                    Purpose p = entity as Purpose;
                    if (p == null) continue;

                    foreach (uint targetId in targetIds)
                    {
                        if (p.SubSetID == targetId)
                        {
                            p.SubSetID = id;
                        }
                    }
                }

                foreach (Databases.DbEntity entity in this.FindEntities(typeof(Layer)))
                {
                    Layer p = entity as Layer;
                    if (p != null)
                    {
                        foreach (uint targetId in targetIds)
                        {
                            if (p.PartsSubSetID == targetId)//PartsSubSetのレイヤー
                            {
                                p.PartsSubSetID = id;
                            }
                        }
                    }
                }
            }

            // Deletion comes last, after every reference to the deleted subset IDs has been
            // replaced.
            this.DeleteEntities(dbEntities);

        }

        /// <summary>
        /// 角ダクトのタイプサイズを変更する
        /// </summary>
        private void ConvertRectDuctTypeSize()
        {
            foreach (DbEntity item in this.Entities)
            {
                FacilityEntity entity = item as FacilityEntity;

                // Each facility entity converts its own rectangular duct type size; other entities
                // are skipped.
                if (entity != null) entity.ConvertRectDuctTypeSize();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// イメージの照明に接続されていない通信附属配線のリンクアイテムを削除する
        /// </summary>
        private void DeleteLinkageItemOfElectricWireNotConnectedToLuminaire()
        {
            var items = this.FindEntities(typeof(ElectricWire));

            foreach (Databases.DbEntity entity in items)
            {
                var wire = entity as ElectricWire;
                if (wire == null) continue;
                List<Databases.LinkageItem> linkageItems = wire.GetLinkageItems();

                // Only links whose Name starts with "SymbolHiddenLine" are handled; their IDs go
                // to RemoveSymbolHiddenLineTarget on the wire, and all other links stay.
                for ( int i= 0; i < linkageItems.Count; i ++ )
                {
                    if ( linkageItems[i].Name.StartsWith( "SymbolHiddenLine"))
                    {
                        wire.RemoveSymbolHiddenLineTarget( linkageItems[i].ID );
                    }
                }
            }
            GC.KeepAlive(this);

        }

        /// <summary>
        /// 参考要素の配管トラップを削除する
        /// </summary>
        private void DeletePipeTrap()
        {
            ValleLia.Databases.DbEntities reDbEntities = new ValleLia.Databases.DbEntities();

            var items = this.FindEntities(typeof(Machine));

            foreach (Databases.DbEntity item in items)
            {
                const string PIPETRAP = "Facility.Machine.PipeTrap";
                if (item.EntityType == PIPETRAP) reDbEntities.Add(item);
            }

            this.DeleteEntities(reDbEntities);
        }


        /// <summary>
        /// ハッチングをラインに変換する
        /// </summary>
        private void ConvertHatchingToLine()
        {
            Hatch hatch;
            Line line;
            Point point;
            UInt32 groupID;
            // Hatches are queued and deleted after the loop, once their replacement lines and
            // points exist.
            DbEntities deleteDbEntities = new DbEntities();

            foreach (DbEntity entity in this.FindEntities(typeof(Hatch)))
            {
                hatch = entity as Hatch;
                if (hatch == null) continue;

                List<ValleLia.Math.Line> lines = new List<ValleLia.Math.Line>();
                List<ValleLia.Math.Point> points = new List<ValleLia.Math.Point>();
                // The hatch fills both lists with its line segments and point marks, which are
                // rebuilt below as separate entities.
                hatch.GetHatchLinesAndPoints(lines, points);

                groupID = hatch.GroupID;

                // A hatch without a group (GroupID 0) gets a new group ID so that all lines and
                // points made from it stay grouped together.
                if (groupID == 0)
                {
                    groupID = this.GetNewGroupID();
                }
                foreach (ValleLia.Math.Line line1 in lines)
                {
                    line = this.CreateEntity(typeof(Line)) as Line;
                    // Common members are copied from the hatch first; then the group and geometry
                    // are set from the hatch data.
                    line.CopyCommonMember(hatch);
                    line.GroupID = groupID;
                    line.StartPoint = line1.S;
                    line.EndPoint = line1.E;
                }

                foreach (ValleLia.Math.Point p in points)
                {
                    point = this.CreateEntity(typeof(Point)) as Point;
                    point.CopyCommonMember(hatch);
                    // Each point is given the Line point mark type and placed at the hatch point's
                    // location.
                    point.Type = ValleLia.Drawing.PointMark.Type.Line;
                    point.GroupID = groupID;
                    point.Location = p;
                }

                deleteDbEntities.Add(hatch);
            }

            this.DeleteEntities(deleteDbEntities);
        }

        /// <summary>
        /// 1のシーンに1つのタブを持つようにする
        /// </summary>
        private void TabEachSceneOneTabGroup()
        {
            // Each scene's tab becomes a bracketed prefix of its name, and its TabName is cleared.
            // For example, scene "Plan" in tab "1F" becomes "[1F]Plan"; a null TabName gives
            // "[]Plan", because concatenating null adds nothing.
            for(int i = 0; i < this.Scenes.Count;i ++)
            {
                string tabName = this.Scenes[i].Name;
                string result = "[" + this.Scenes[i].TabName + "]" + tabName;
                this.Scenes[i].Name = result;
                this.Scenes[i].TabName = null;
            }

            //既定タブ以外を削除
            string[] tabOrder = this.Scenes.TabOrder.ToArray();
            // The loop walks an array copy of the tab order, because entries are removed from the
            // live TabOrder inside the loop.
            for( int i = 0; i < tabOrder.Length; i ++)
            {
                // Every tab not named "タブ" is removed, so only entries equal to the default name
                // remain.
                if( tabOrder[i] != "タブ")
                {
                    string tab = tabOrder[i];
                    if (this.Scenes.TabOrder.Contains(tab))
                    {
                        string name = tabOrder[i];
                        this.Scenes.TabOrder.Remove(name);
                    }
                }
            }

            // If the default tab was not present, the list is now empty and one default tab is
            // added, so at least one tab always exists before the selection is set.
            if( this.Scenes.TabOrder.Count == 0)
            {
                string defTab = "タブ";
                this.Scenes.TabOrder.Add( defTab );
            }

            // The first tab is selected, since the earlier selection may point at a removed entry.
            this.Scenes.TabOrder.SelectedIndex = 0;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// シーンコメントを全て未定義にする(引継ぎシーンのために)
        /// </summary>
        private void DeleteSceneComment()
        {
            for (int i = 0; i < this.Scenes.Count; i++)
            {
                // Both the comments and the target entity IDs are cleared for every scene; the
                // scenes themselves are kept.
                this.Scenes[i].SceneComments.Clear();
                this.Scenes[i].TargetEntityIDs.Clear();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 参考要素の梁貫通スペースを削除
        /// </summary>
        private void DeleteBeamPenetrationPlaceholder()
        {
            var items = this.FindEntities(typeof(BeamPenetrationArea));
            DbEntities reDbEntities = new DbEntities();

            foreach (DbEntity item in items)
            {
                const string BEAMPENETRATIONAREA = "Architecture.BeamPenetrationArea.BeamPenetrationArea";

                // Only the exact BeamPenetrationArea EntityType is queued; other kinds of this
                // class are kept.
                if (item.EntityType == BEAMPENETRATIONAREA) reDbEntities.Add(item);
            }

            this.DeleteEntities(reDbEntities);
        }

        /// <summary>
        /// パイプメイクアップカバー参考要素削除
        /// </summary>
        private void DeletePipeMakeupCover()
        {
            var items = this.FindEntities(typeof(Machine));
            DbEntities reDbEntities = new DbEntities();

            foreach (Databases.DbEntity entity in items)
            {
                // Two Machine kinds are removed, refrigerant pipe racks and pipe covers; every
                // other machine stays.
                if (entity.EntityType == "Facility.Machine.RefrigerantPipeRack")
                {
                    reDbEntities.Add(entity);
                }
                else if (entity.EntityType == "Facility.Machine.PipeCover")
                {
                    reDbEntities.Add(entity);
                }
            }

            this.DeleteEntities(reDbEntities);
        }

        /// <summary>
        /// 「電線管」の文字が入っている参考要素を削除
        /// </summary>
        private void DeleteRouteInfomationTextByElectric()
        {
            var items = this.FindEntities(typeof(RouteInfomationText));
            DbEntities reDbEntities = new DbEntities();

            foreach (DbEntity entity in items)
            {
                const string WIRINGLENGTHTEXT = "Facility.RouteInfomationText.WiringLengthText";
                // Only route information texts of the wiring length kind are queued.
                if (entity.EntityType == WIRINGLENGTHTEXT) reDbEntities.Add(entity);
            }

            this.DeleteEntities(reDbEntities);

        }

        /// <summary>
        /// レジンコンパウンド フレキ管をモデル要素から削除
        /// 記号線を用途・材料に変更
        /// </summary>
        private void DeleteFlexiblePipeByElectric()
        {
            // Pipes and pipe bends are merged into one collection so that one loop and one delete
            // handle both.
            var possibleDeleteEntities = this.FindEntities(typeof(Pipe));
            possibleDeleteEntities.Add(this.FindEntities(typeof(ValleLia.Entities.Facility.PipeBend)));
            DbEntities deleteDbEntities = new DbEntities();

            foreach (DbEntity entity in possibleDeleteEntities)
            {
                if (entity == null) continue;

                var fe = entity as FacilityEntity;

                // Only entities that report being electric flexible free-size pipes are queued;
                // ordinary pipes and bends stay.
                if (fe != null && fe.IsElFlexibleFreeSizePipe())
                {
                    deleteDbEntities.Add(entity);
                }
            }

            this.DeleteEntities(deleteDbEntities);
            // The layer and purpose remap runs after the pipe entities have been deleted.
            this.ChangeLayerPurposeFlexiblePipeByElectric();
        }

        /// <summary>
        /// 記号線をレジンコンパウンド フレキ管の用途・材料に変換する
        /// </summary>
        private void ChangeLayerPurposeFlexiblePipeByElectric()
        {
            var fp = this.FindEntities(typeof(ValleLia.Entities.Facility.PartsSubSet));
            ValleLia.Tools.UInt32Collection targetsubset = new ValleLia.Tools.UInt32Collection();
            ValleLia.Databases.DbEntities dbEntities = new ValleLia.Databases.DbEntities();

            foreach (var item in fp)
            {
                var ps = item as PartsSubSet;
                // Subsets that report being electric flexible free-size pipes are recorded for the
                // layer remap and queued for deletion.
                if (ps.IsElFlexibleFreeSizePipe())
                {
                    targetsubset.Add(ps.ID);
                    dbEntities.Add(ps);
                }
            }

            // If no such subset exists, the method returns at once and nothing is remapped or
            // deleted.
            if (targetsubset.Count == 0) { GC.KeepAlive(this); return; }

            ValleLia.Tools.UInt32Collection targetpurpose = new ValleLia.Tools.UInt32Collection();
            var target = this.FindEntities(typeof(ValleLia.Entities.Facility.Purpose));

            foreach (var item in target)
            {
                var ps = item as ValleLia.Entities.Facility.Purpose;
                if (ps.IsElFlexibleFreeSizePipe())
                {
                    targetpurpose.Add(ps.ID);
                    dbEntities.Add(ps);
                }
            }

            // This early return comes before DeleteEntities, so when no matching purpose exists,
            // the subsets queued above also stay in the drawing.
            if (targetpurpose.Count == 0) { GC.KeepAlive(this); return; }

            uint purposeid = 0;
            uint subsetid = 0;
            // Both IDs start at 0 and are passed by ref, so GetElectricMaterial, called with
            // "ElThick" and two flags, supplies the replacement subset and purpose.
            this.GetElectricMaterial( "ElThick", ref subsetid, ref purposeid, false, true );

            var targetLayers = this.FindEntities(typeof(Layer));

            foreach ( Databases.DbEntity entity in targetLayers )
            {
                var ps = entity as Layer;
                // Each layer is checked against both sets separately, so a layer can have its
                // subset, its purpose, both, or neither replaced.
                if (targetsubset.Contains(ps.PartsSubSetID)) ps.PartsSubSetID = subsetid;
                if (targetpurpose.Contains(ps.PurposeID)) ps.PurposeID = purposeid;
            }

            // The old subsets and purposes are deleted only after the layers no longer refer to
            // them.
            this.DeleteEntities(dbEntities);
        }

        /// <summary>
        /// 電線の管理情報を参考要素から削除
        /// </summary>
        private void DeleteElectricWiringControlData()
        {
            var items = this.FindEntities(typeof(ElectricWireManagementInfos));
            DbEntities dbEntities = new DbEntities();

            foreach (DbEntity item in items)
            {

                var t = item as ElectricWireManagementInfos;
                // Every entity found that casts to the management info type is queued; no further
                // filter is applied.
                if (t != null) dbEntities.Add(item);
            }

            this.DeleteEntities(dbEntities);
        }

    }

}
