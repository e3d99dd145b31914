/*
 * Converts selected steel members to another steel type and size while keeping their position,
 * orientation and linked data. OnInitialize keeps only selected entities that implement
 * IConvertibleSteel and builds the type/size panel. OnStart seeds that panel from the selection's
 * common type and size, then sets initCompleted. Each type or size change on the panel, or on its
 * context-menu copy, reruns ConvertSteel as a preview: the last preview's updates are cancelled, a
 * new entity of the chosen type replaces each original, and a rubber outline marks it. OnEnter
 * runs the same conversion with error messages shown, flushes the updates and ends the command.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using Message = ValleLia.Application.Message;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General {
    class SteelTypeChange : Command {
        /// <summary>
        /// Selected entities that implement IConvertibleSteel; they are the source for every
        /// preview and for the final Enter, and the list is cleared in OnEnd.
        /// </summary>
        private DbEntities targetSteel;
        /// <summary>
        /// Rubber outlines drawn for the current preview; DeleteRubber removes each one from the
        /// view and empties the list before the next preview.
        /// </summary>
        private List<RubberOfPrimitive> rubberItems;
        private SteelCreatePanel steelCreatePanel;
        /// <summary>
        /// Stays false until OnStart has seeded the panel, so CanConvertSteel refuses conversions
        /// raised by panel events during setup.
        /// </summary>
        private bool initCompleted = false;

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
            
            // Cleared first so conversions stay blocked until OnStart finishes on this run.
            initCompleted = false;
            targetSteel = new DbEntities();

            foreach (SelectedEntity se in selectEntity.Items) {
                DbEntity entity = se.Entity;
                // Checks the runtime class: only entities implementing IConvertibleSteel are kept,
                // and every other selected entity is deselected.
                if (typeof(IConvertibleSteel).IsAssignableFrom(entity.GetType()) == true) {
                    targetSteel.Add(se.Entity);
                } else {
                    Database.ResetSelected(entity);
                }
            }

            // With no convertible steel the command does not initialize; OnStart also ends the
            // command when the list is empty.
            if (targetSteel.Count <= 0) {
                return false;
            }

            //タイプ、サイズ作成のパネルの作成
            steelCreatePanel = new SteelCreatePanel(true, true);
            // Both panel events lead to the same preview conversion using the panel's current type
            // flag.
            steelCreatePanel.SteelTypeChanged += new EventHandler(SteelTypeChanged);
            steelCreatePanel.SteelSizeChanged += new EventHandler(SteelSizeChanged);
            AddPanel(steelCreatePanel, 20);

            //描画用リンクの初期化
            rubberItems = new List<RubberOfPrimitive>();
            return true;
        }

        /// <summary>
        /// Ends the command at once when no convertible steel was selected.
        /// </summary>
        public override void OnStart() {
            if (targetSteel.Count <= 0) {
                CommandEnd();
                return;
            }
            
            OperationMessage = "鋼材の種類、サイズを変更して、右クリックの「確定(Enter)」を選択します";

            // AreAllSameType compares EntityType strings, so for example two H-type members and
            // one L-type member take the else branch and leave the size undecided.
            if (this.AreAllSameType(targetSteel) == true) {
                //鋼材が全て同じ時

                //先頭の鋼材を取り出す。
                DbEntity exEnt1 = targetSteel.OfType<DbEntity>().First();

                //タイプコンボボックスに登録
                steelCreatePanel.SetTypeFlagFromSteelEntity(exEnt1);

                //ドロップダウンボックスの初期化
                steelCreatePanel.SetDropDownItems();

                //CommonSteelFormat設定
                steelCreatePanel.SetSteelSplitButton();

                //サイズが同じか確認する
                if (this.AreAllSameSize(targetSteel) == true) {
                    // The first entity's size table item stands for all of them, since
                    // AreAllSameSize has just confirmed that they match.
                    IConvertibleSteel entity = (IConvertibleSteel)exEnt1;
                    //すべて同じなので、元のサイズを選択する
                        SteelSizeTable.Item si = entity.GetSteelSizeTableItem();
                        // When the split button shows its blank entry, the size box is blanked too
                        // instead of taking the shared size, and CanConvertSteel then keeps Enter
                        // disabled.
                        if (steelCreatePanel.IsBlankSelectedInSteelSplitButton() == true) {
                            steelCreatePanel.SelectBlankToSizeComboBox();
                        }
                        else {
                            steelCreatePanel.SetOrAddSizeFromSteelSizeTableItem(si);
                        }
                } else {
                    //違うので、空白を選択する
                    steelCreatePanel.SelectBlankToSizeComboBox();  
                }
            } else {
                //鋼材が一種類じゃないとき
                //空白を追加
                steelCreatePanel.SetDropDownItems();
                // For mixed types the split button is set to a blank entry added for that purpose,
                // and DeleteBlankFromSteelSplitButton then removes that blank.
                steelCreatePanel.SetSteelSplitButtonSelected(steelCreatePanel.AddBlankToSteelSplitButton());
                steelCreatePanel.DeleteBlankFromSteelSplitButton();
            }
            // From here on, panel events may trigger preview conversions.
            initCompleted = true;
        }
        /// <summary>
        /// Removes the preview outlines and drops the references to the selected entities.
        /// </summary>
        public override void OnEnd() {
            //リンクの削除
            DeleteRubber();
            targetSteel.Clear();
        }

        public override void OnEnter() {
            // This final conversion shows parameter errors as messages, unlike the previews raised
            // by panel events.
            ConvertSteel(targetSteel, steelCreatePanel.typeFlag, true);
            FlushUpdateEntities();
            CommandEnd();
        }
        public override void OnEnterStatus(CommandStatus status) {
            // Enter is enabled only when setup has finished and neither the size box nor the split
            // button shows a blank.
            if (CanConvertSteel(steelCreatePanel) == false) {
                status.Enabled = false;
            } else {
                status.Enabled = true;
            }
        }
        public override void OnBack() {
            CommandEnd();
        }
        public override void OnBackStatus(CommandStatus status) {
            status.Enabled = true;
        }
        /// <summary>
        /// Rebuilds the panel's drop-down lists after the option settings change.
        /// </summary>
        public override void OnOptionSettingsChanged() {
            steelCreatePanel.SetDropDownItems();
        }
        public override void OnShownContextForm(ContextForm contextForm) {
            // The context form gets its own panel initialized from the command's panel. Its events
            // call the same handlers, which read typeFlag from the command's steelCreatePanel, not
            // from this copy.
            SteelCreatePanel cp = new SteelCreatePanel(true, true);
            cp.InitContextPanel(steelCreatePanel);
            cp.SteelTypeChanged += new EventHandler(SteelTypeChanged);
            cp.SteelSizeChanged += new EventHandler(SteelSizeChanged);
            contextForm.Panel = cp;
        }

        /// <summary>
        /// Previews suppress error messages while the user is still choosing.
        /// </summary>
        private void SteelTypeChanged(object sender, EventArgs e) {
            ConvertSteel(targetSteel, steelCreatePanel.typeFlag, false);
        }

        private void SteelSizeChanged(object sender, EventArgs e) {
            ConvertSteel(targetSteel, steelCreatePanel.typeFlag, false);
        }

        /// <summary>
        /// 変更ができるかどうかを調べる
        /// </summary>
        /// <returns>出来たら真、不可能なら偽</returns>
        private bool CanConvertSteel(SteelCreatePanel steelCreatePanel) {
            // Conversion is refused until OnStart completes and while either control holds a
            // blank, so previews never run with an undecided type or size.
            if (initCompleted == false) { return false; }
            if (steelCreatePanel.IsBlankSelectedInSizeComboBox() == true) { return false; }
            if (steelCreatePanel.IsBlankSelectedInSteelSplitButton() == true) { return false; }
            return true;
        }

        /// <summary>
        /// 描画リンクを追加する
        /// </summary>
        /// <param name="addEnt"></param>
        private void AddRubber(DbEntity addEnt) {
            // The entity must be a CommonEntity, which supplies the layout or viewport, and an
            // IConvertibleSteel, which supplies the primitive drawn as the outline.
            CommonEntity ent = (CommonEntity)addEnt;
            IConvertibleSteel conv = (IConvertibleSteel)addEnt;
            if (ent != null && conv != null) {
                //生成するリンクのクラスを取得
                RubberOfPrimitive rub = new RubberOfPrimitive();
                
                //リンクのレイヤの設定
                if (ent.IsPrivateViewport == true) {
                    //プライベートビューポートならビューポート名を設定
                    rub.ViewportName = ent.GetViewportName();
                } else {
                    //通常の図面に直接ならレイアウトIDを設定
                    rub.LayoutID = ent.LayoutID;
                }

                // The outline uses the system rubber color and takes its shape from the steel's
                // GetPrimitive.
                rub.Visible = true;
                //リンクの色の設定
                System.Drawing.Color col = Application.SystemColors.Rubber;
                rub.SetFixColor(col);

                //形を取得して追加
                rub.Add(conv.GetPrimitive());

                //リンクの追加
                AddRubberItem(rub);
                //リスト管理用
                rubberItems.Add(rub);
            }
        }
        /// <summary>
        /// リストに登録されているリンクを削除する
        /// </summary>
        private void DeleteRubber() {
            //リンクから削除する場合
            foreach (RubberOfPrimitive rubber in rubberItems) {
                // Each outline is removed from the view before the list is cleared, so none stays
                // drawn after the list forgets it.
                RemoveRubberItem(rubber);
            }
            rubberItems.Clear();
        }

        /// <summary>
        /// SelectEntityからDbEntitiesを生成する
        /// </summary>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        private DbEntities ExtractionDbEntitiesFromSelectEntity(SelectEntity selectEntity) {
            // Wraps every selected entity without filtering, unlike OnInitialize, which keeps only
            // IConvertibleSteel entities.
            DbEntities dbEntities = new DbEntities();
            foreach (SelectedEntity selected in selectEntity.Items) { 
                dbEntities.Add(selected.Entity);
            }
            return dbEntities;
        }

        /// <summary>
        /// DbEntitiesがすべて同じタイプかどうかを調べる
        /// </summary>
        /// <param name="dbEntities"></param>
        /// <returns></returns>
        private bool AreAllSameType(DbEntities dbEntities) {
            // An empty collection throws ArgumentException rather than counting as all the same;
            // OnStart calls this only after checking that targetSteel is not empty.
            if (dbEntities.Count == 0) { throw new System.ArgumentException(); }

            // The first entity's EntityType becomes the reference, and any later mismatch returns
            // false at once.
            string pre = null;
            foreach (DbEntity de in dbEntities) {
                if (pre == null) {
                    pre = de.EntityType; 
                } else {
                    if (de.EntityType != pre) {
                        return false;
                    }
                }
            }
            return true;
        }

        //SelectEntity→DbEntities

        ///<inheritdoc cref="AreAllSameType(DbEntities)"/>
        private bool AreAllSameType(SelectEntity selectEntity) {
            DbEntities dbEntities = this.ExtractionDbEntitiesFromSelectEntity(selectEntity);
            return this.AreAllSameType(dbEntities);
        }

        /// <summary>
        /// DbEntitiesがすべて同じサイズかどうかを調べる
        /// </summary>
        /// <param name="dbEntities"></param>
        /// <returns></returns>
        private bool AreAllSameSize(DbEntities dbEntities) {
            if (dbEntities.Count == 0) { throw new System.ArgumentException(); }

            // The foreach casts each entity to IConvertibleSteel, so the collection must hold only
            // convertible steel, as targetSteel does.
            SteelSizeTable.Item pre = null;
            foreach (IConvertibleSteel isd in dbEntities) {
                if (pre == null) {
                    pre = isd.GetSteelSizeTableItem();
                } else {
                    // Each size is compared with Equals on SteelSizeTable.Item against the first
                    // entity's item.
                    if (pre.Equals(isd.GetSteelSizeTableItem()) == false) {
                        return false;
                    }
                }
            }
            return true;
        }

        //SelectEntity→DbEntities

        ///<inheritdoc cref="AreAllSameSize(DbEntities)"/>
        private bool AreAllSameSize(SelectEntity selectEntity) {
            DbEntities dbEntities = this.ExtractionDbEntitiesFromSelectEntity(selectEntity);
            return AreAllSameSize(dbEntities);
        }

        /// <summary>
        /// 座標、角度を保ったままタイプの変換を行う
        /// エラーメッセージなどを出すため親アプリと通信できる
        /// </summary>
        /// <param name="dbEntities"></param>
        /// <param name="typeFlag"></param>
        /// <param name="showErrorMessage">変換エラー時にメッセージウインドウを表示するかどうか</param>
        private void ConvertSteel(DbEntities dbEntities, int typeFlag, bool showErrorMessage) {

            // Does nothing when CanConvertSteel fails, so the earlier preview and its outlines
            // stay as they were.
            if (this.CanConvertSteel(steelCreatePanel) == true) { 

                    //リンク、削除
                    CancelUpdateEntities();
                    // The previous preview's pending updates are cancelled and its outlines
                    // removed before the new conversion runs.
                    DeleteRubber();

                    //変更
                    switch (typeFlag - 1) {
                        case 0:
                            this.ConvertToSteel<SteelOfHType>(dbEntities, showErrorMessage);
                            break;
                        case 1:
                            this.ConvertToSteel<SteelOfLType>(dbEntities, showErrorMessage);
                            break;
                        case 2:
                            this.ConvertToSteel<SteelOfCType>(dbEntities, showErrorMessage);
                            break;
                        case 3:
                            this.ConvertToSteel<SteelOfLipType>(dbEntities, showErrorMessage);
                            break;
                        case 4:
                            this.ConvertToSteel<SteelOfTType>(dbEntities, showErrorMessage);
                            break;
                        case 5:
                            this.ConvertToSteel<SteelOfIType>(dbEntities, showErrorMessage);
                            break;
                        case 6:
                            this.ConvertToSteel<SteelOfOType>(dbEntities, showErrorMessage);
                            break;
                        case 7:
                            this.ConvertToSteel<SteelOfCubeType>(dbEntities, showErrorMessage);
                            break;
                        case 8:
                            this.ConvertToSteel<SteelOfCylinderType>(dbEntities, showErrorMessage);
                            break;
                        case 9:
                            this.ConvertToSteel<SteelOfFlatType>(dbEntities, showErrorMessage);
                            break;
                        case 10:
                            this.ConvertToSteel<SteelOfDactorType>(dbEntities, showErrorMessage);
                            break;
                    }

                Invalidate();
            }
        }

        //SelectEntity→DbEntities

        ///<inheritdoc cref="ConvertSteel(DbEntities, int, bool)"/>
        private void ConvertSteel(SelectEntity selectEntity, int typeFlag, bool showErrorMessage) {
            // Runs the same conversion on a raw selection, without the IConvertibleSteel filter
            // that OnInitialize applies.
            DbEntities dbEntities = this.ExtractionDbEntitiesFromSelectEntity(selectEntity);
            ConvertSteel(dbEntities, typeFlag, showErrorMessage);
        }



        /// <summary>
        /// 座標、角度を保ったままタイプの変換を行う
        /// DbEntitiesのすべてのオブジェクトをTの引数を持つコンストラクタを生成するので安全は保障されない
        /// エラーメッセージなどを出すため親アプリと通信できる
        /// </summary>
        /// <typeparam name="T">CommonEntityとIConvertibleSteelを継承するクラス</typeparam>
        /// <param name="dbEntities"></param>
        /// <param name="showErrorMessage"></param>
        private void ConvertToSteel<T>(DbEntities dbEntities, bool showErrorMessage) where T : CommonEntity, IConvertibleSteel {
                //新規追加エンティティのバッファ
                DbEntities addEntitiesBuffer = new DbEntities();

                // Each original gets its own new entity of type T; originals that convert
                // successfully are collected and deleted only after the loop ends.
                foreach (DbEntity pre in dbEntities) {

                    //オブジェクトの新規追加
                    Entity entity = (Entity)CreateEntity(typeof(T));
                    // CreateEntity receives the runtime type, and its result is cast to T before
                    // being filled from the original and the panel.
                    T steel = (T)entity;

                    //移動先の設定
                    CommonEntity com = (CommonEntity)pre;
                    // Shared CommonEntity members are copied first, then the custom properties
                    // allowed by the original's CustomPropertySettings.
                    steel.CopyCommonMember(com);

                    //カスタムプロパティの設定
                    CopyCustomPropertiesIfTarget(com, steel, ((DbEntity)com).CustomPropertySettings);

                    //エンティティ設定
                    IConvertibleSteel cs = (IConvertibleSteel)pre;
                    // Geometry and floor data come from the original; sizes and unit weight come
                    // from the panel.
                    this.CopyAndApplyPropertyFromPrevEntityAndPanel(cs, steel, this.steelCreatePanel);

                    //チェックが出来たら変換する
                    StringCollection errorMessage = new StringCollection();
                    // On a failed CheckParameters the new entity is deleted and the original
                    // stays, with errors shown only when showErrorMessage is true. On success the
                    // original is queued for deletion, route information text is relinked to the
                    // new entity, and an outline is added.
                    if (steel.CheckParameters(errorMessage) == false) {
                        if (showErrorMessage == true) {
                            //エラーがあればメッセージを作成し、鋼材の削除
                            this.CreateAndShowErrorMessage(pre, errorMessage);
                        }

                        //新規追加エンティティを削除
                        steel.Delete();
                    } else {
                        //入力元の入力を取消
                        addEntitiesBuffer.Add(pre);

                        //付属している管理情報テキスト、線の変更
                        this.ReplaceRouteInfomationText(pre, steel);
                        
                        //描画リンクの登録
                        AddRubber(steel);
                    }
                }

                //元の情報を削除
                foreach (DbEntity entity in addEntitiesBuffer) {
                    // Only originals whose replacement passed the check are deleted here.
                    entity.Delete();
                }

        }

        private void CreateAndShowErrorMessage(DbEntity errorEntity, StringCollection errorMessages) {
            // The message names the entity and its ID, then appends each error line with CRLF
            // endings.
            string msg = string.Format("{0}({1})が編集できませんでした。\r\n", errorEntity.EntityName, errorEntity.ID);
            foreach (string text in errorMessages) {
                msg += text + "\r\n";
            }

            Message.Error(msg);
        }

        private void CopyAndApplyPropertyFromPrevEntityAndPanel(IConvertibleSteel prevEnt, IConvertibleSteel targetEnt, SteelCreatePanel panel) {
            // All three arguments are required; a missing one throws ArgumentNullException, naming
            // each null argument in angle brackets.
            if (prevEnt != null && targetEnt != null && panel != null) {

                // Direction, normal, base point, depth, base floor name and broken-line flag are
                // copied so the new steel keeps its position and orientation.
                Point vect = prevEnt.GetVector();
                Point normal = prevEnt.GetNormal();
                // The setter takes the normal first, then the vector.
                targetEnt.SetNormalAndVector(normal, vect);
                Point basePint = prevEnt.GetBasePoint();
                targetEnt.SetBasePoint(basePint);
                targetEnt.SetDepth(prevEnt.GetDepth());
                targetEnt.SetBaseFloorName(prevEnt.GetBaseFloorName());
                targetEnt.SetHaveBrokenLine(prevEnt.GetHaveBrokenLine());

                //サイズ
                targetEnt.SetHeightA(panel.HeightA);
                targetEnt.SetHeightB(panel.HeightB);
                targetEnt.SetDepthC(panel.DepthC);
                targetEnt.SetDepthD(panel.DepthD);

                //重量
                targetEnt.SetUnitWeight(panel.UnitWeight);
            } else {
                string errorObjLog = "";
                if (prevEnt == null) { errorObjLog += "<prevEnt>"; }
                if (targetEnt == null) { errorObjLog += "<targetEnt>"; }
                if (panel == null) { errorObjLog += "<panel>"; }
                throw new System.ArgumentNullException(errorObjLog + "がnullです");
            }
        }

        /// <summary>
        /// 付属しているRouteInfomationTextを元からもとめ、新オブジェクトのIDに書き換える。
        /// </summary>
        /// <param name="oldEntity">旧オブジェクト</param>
        /// <param name="newEntity">新オブジェクト</param>
        private void ReplaceRouteInfomationText(DbEntity oldEntity, DbEntity newEntity) {
            if (oldEntity != null && newEntity != null) {
                // Gets the IDs linked to the old entity; a null list means there is nothing to
                // relink.
                List<uint> rilist = oldEntity.GetLinkedList();
                if (rilist == null) {
                    return;
                }
                foreach (uint riID in rilist) {
                    // Linked IDs that do not resolve to a RouteInfomationText are skipped; each
                    // match has its link switched from the old entity to the new one.
                    RouteInfomationText ri = FindEntity(riID) as RouteInfomationText;
                    if (ri != null) {
                        ri.ReplaceLinkID(oldEntity, newEntity);
                    }
                }
            } else {
                throw new System.ArgumentNullException("oldEntityまたはnewEntityがnullです");
            }
        }


        /// <summary>
        /// カスタムプロパティをターゲット（相違がないかどうか）確認してから複製する
        /// </summary>
        /// <param name="oldEntity">複製元のエンティティ</param>
        /// <param name="newEntity">複製先のエンティティ</param>
        /// <param name="customPropertySettings">カスタムプロパティ設定</param>
        private void CopyCustomPropertiesIfTarget(CommonEntity oldEntity, CommonEntity newEntity, CustomPropertySettings customPropertySettings) {
            if (oldEntity != null && newEntity != null) {

                // When the old entity has no custom properties, the new entity's properties are
                // left untouched.
                CustomProperties customProperties = oldEntity.GetCustomProperties();
                if (customProperties == null) {
                    return;
                }

                // Only properties whose setting exists and lists the new entity's TargetEntityType
                // are copied, so a property whose setting targets only the old steel's type is
                // dropped.
                CustomProperties targetCustomProperties = new CustomProperties();

                foreach (CustomPropertiesKey key in customProperties.Keys) {
                    CustomPropertySetting customPropertySetting =
                            customPropertySettings.Find(key.CategoryName, key.PropertyName);
                    if (customPropertySetting != null &&
                        customPropertySetting.TargetPathList.Contains(newEntity.TargetEntityType) == true) {
                        {

                            string category = key.CategoryName;
                            string name = key.PropertyName;
                            string value = customProperties[key];

                            targetCustomProperties.Add(category, name, value);
                        }
                    }
                }

                // The filtered set replaces the new entity's custom properties as a whole, even
                // when it is empty.
                newEntity.SetCustomProperties(targetCustomProperties);
            } else {
                throw new System.ArgumentNullException("oldEntityまたはnewEntityがnullです");
            }
        }
    }
}
