/*
 * Keeps a view's drawing entities indexed by ID, links them into a list through each entity's own
 * next and prev fields, and files each one into up to twelve category dictionaries that set the
 * order in which it is painted. Add, Remove, Delete, ToTail and the bulk deletes keep the master
 * index, the list ends and the categories in step. Every drawing pass, the highlight passes, both
 * thumbnails and Export walk the categories in one fixed back-to-front sequence, so the categories
 * chosen at Add decide when an entity appears. Drawing passes stop once the resource's Cancel flag
 * is set, and Export stops when the progress bar asks it to.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

using ValleLia.Tools;

namespace ValleLia.Drawing {

    /// <summary>
    /// DrawEntity のコレクションクラスです。
    /// </summary>
    public class DrawEntities {

        /// <summary>
        /// Master index of every registered entity. Count, Contains, Find, Values, DeleteAll and
        /// both fit-range methods read only this dictionary, while every drawing and export pass
        /// reads only the category dictionaries below. An entity can sit here with no category at
        /// all, for example a plain entity whose item collections are all empty. It is then
        /// counted, found and fitted, but never drawn or exported.
        /// </summary>
        private Dictionary<uint, DrawEntity> dictionary;
        /// <summary>
        /// GDI items of plain entities, meaning entities with none of the FrontDraw, SymbolDraw,
        /// BehindExternal or ElectricWireDraw flags. They are painted inside the first
        /// BeginGdi/EndGdi block, after plain fills, so lines land on top of fills.
        /// </summary>
        private Dictionary<uint, DrawEntity> gdiDictionary;
        /// <summary>
        /// Text items of plain entities. They are drawn after the first GDI block and the electric
        /// wires but before symbols, so symbols can cover plain text.
        /// </summary>
        private Dictionary<uint, DrawEntity> textDictionary;
        /// <summary>
        /// Shared by front and plain entities, because both branches of Add write here. Every pass
        /// draws it with the image flag set to true, after symbols and before the second GDI block.
        /// </summary>
        private Dictionary<uint, DrawEntity> frontImageDictionary;
        /// <summary>
        /// Also shared by front and plain entities. It is drawn with the image flag set to false as
        /// the second layer, right after behind-external entities and before any GDI block, so
        /// these images lie under every plain and front item.
        /// </summary>
        private Dictionary<uint, DrawEntity> backImageDictionary;
        /// <summary>
        /// Fill items of plain entities. They are the first thing painted inside the first GDI
        /// block, so every GDI item drawn later covers them.
        /// </summary>
        private Dictionary<uint, DrawEntity> fillDictionary;
        /// <summary>
        /// Mark items of both front and plain entities. Marks are always the last layer. Draw and
        /// Export paint them in three passes (ordinary marks, marks with a fixed color, then
        /// ArchiBaseLine marks), and the thumbnails leave ArchiBaseLine marks out.
        /// </summary>
        private Dictionary<uint, DrawEntity> markDictionary;
        /// <summary>
        /// Holds whole entities flagged SymbolDraw but not FrontDraw, entered without looking at
        /// their items. Every pass paints them with the entity's full Draw or Export rather than
        /// per item kind.
        /// </summary>
        private Dictionary<uint, DrawEntity> symbolDictionary;
        /// <summary>
        /// GDI items of FrontDraw entities. They are painted in the second GDI block, after front
        /// fills, so they sit above every plain layer and above front images.
        /// </summary>
        private Dictionary<uint, DrawEntity> frontGdiDictionary;
        /// <summary>
        /// Text items of FrontDraw entities. They are drawn after the second GDI block is closed,
        /// so they sit above front GDI items and below all marks.
        /// </summary>
        private Dictionary<uint, DrawEntity> frontTextDictionary;
        /// <summary>
        /// Fill items of FrontDraw entities. They open the second GDI block, so front GDI items are
        /// drawn over them.
        /// </summary>
        private Dictionary<uint, DrawEntity> frontFillDictionary;
        /// <summary>
        /// Whole entities flagged BehindExternal. This is the first category every pass paints, so
        /// everything else is drawn over it.
        /// </summary>
        private Dictionary<uint, DrawEntity> behindExternalDictionary;
        /// <summary>
        /// Whole entities flagged ElectricWireDraw. They are painted with full Draw right after the
        /// first GDI block is closed, above plain fills and GDI items and below plain text.
        /// </summary>
        private Dictionary<uint, DrawEntity> electricWireDictionary;

        /// <summary>
        /// First entity of the linked list, or null when the list is empty. Add always appends at
        /// the tail, so walking next from here follows the order of the Add calls, with entities
        /// moved by ToTail at the end.
        /// </summary>
        private DrawEntity head;
        /// <summary>
        /// Last entity of the list. It is the append point for Add and is null exactly when head is
        /// null, as long as the list is only changed through this class.
        /// </summary>
        private DrawEntity tail;

        /// <summary>
        /// DrawEntities クラスの新しいインスタンスを初期化します。
        /// </summary>
        public DrawEntities() {
            // All thirteen dictionaries are created here and never replaced afterwards; DeleteAll
            // and DeleteList only empty them. So no member has to check them for null. head and
            // tail start null, which every list-walking member reads as an empty list.
            dictionary = new Dictionary<uint, DrawEntity>();
            gdiDictionary = new Dictionary<uint, DrawEntity>();
            textDictionary = new Dictionary<uint, DrawEntity>();
            frontImageDictionary = new Dictionary<uint, DrawEntity>();
            backImageDictionary = new Dictionary<uint, DrawEntity>();
            fillDictionary = new Dictionary<uint, DrawEntity>();
            markDictionary = new Dictionary<uint, DrawEntity>();
            symbolDictionary = new Dictionary<uint, DrawEntity>();
            frontGdiDictionary = new Dictionary<uint, DrawEntity>();
            frontTextDictionary = new Dictionary<uint, DrawEntity>();
            frontFillDictionary = new Dictionary<uint, DrawEntity>();
            behindExternalDictionary = new Dictionary<uint, DrawEntity>();
            electricWireDictionary = new Dictionary<uint, DrawEntity>();
        }
        /// <summary>
        /// DrawEntity の数を返します。
        /// </summary>
        public int Count {
            get {
                // Counts the master dictionary only. An entity filed in several categories counts
                // once, and one filed in none still counts. Example: a plain entity with both GDI
                // and text items gives Count 1 but GetExportTotalCount 2.
                int value = this.dictionary.Count;

                // Keeps this instance reachable by the garbage collector until the count has been
                // read; the same call closes most members of the class and has no effect on any
                // result.
                GC.KeepAlive(this);
                return value;
            }
        }
        /// <summary>
        /// ValueCollection を返します。
        /// </summary>
        public Dictionary<uint, DrawEntity>.ValueCollection Values {
            get {
                // Returns the dictionary's live value view, not a copy, so later Add and Delete
                // calls show through it. Its order is the dictionary's enumeration order, not the
                // linked-list order reached from Head.
                Dictionary<uint, DrawEntity>.ValueCollection collection = dictionary.Values;

                GC.KeepAlive(this);
                return collection;
            }
        }
        /// <summary>
        /// DrawEntity を返します。
        /// </summary>
        public DrawEntity this[uint id] {
            get {
                // Delegates to Find, so an unknown ID returns null instead of throwing
                // KeyNotFoundException as a plain dictionary indexer would.
                return Find(id);
            }
        }
        /// <summary>
        /// 先頭の DrawEntity を返します。
        /// </summary>
        public DrawEntity Head {
            get {
                // Entities detached with RemoveList are still registered and drawn, but they can
                // no longer be reached by walking next from this entity.
                return this.head;
            }
        }
        /// <summary>
        /// 最後尾の DrawEntity を返します。
        /// </summary>
        public DrawEntity Tail {
            get {
                // The same entity as Head when only one entity is linked; null when none are
                // linked.
                return this.tail;
            }
        }
        /// <summary>
        /// DrawEntity を登録します。
        /// </summary>
        public void Add(DrawEntity entity) {
            // An entity already registered under the same ID is first unlinked, passed to Clear
            // and dropped from every category, so a replacement never leaves stale category
            // entries behind. If the very object already registered is passed in, that Delete
            // clears it before it is stored again; ToTail avoids this by calling Remove first, so
            // Delete finds nothing.
            this.Delete(entity.ID);
            // The master entry is written before any category is chosen, so an entity that matches
            // no category is still registered and counted.
            this.dictionary[entity.ID] = entity;
            // On an empty list the new entity becomes both ends, and there is no neighbour to link
            // it to.
            if (this.head == null) {
                this.head = entity;
                this.tail = entity;
            } else {
                // The entity is linked after the old tail, and then tail moves to it. Example:
                // with A and B added, adding C gives the list A, B, C with tail C.
                this.tail.InsertNext(entity);
                this.tail = entity;
            }
            // FrontDraw is tested first and wins. An entity with both FrontDraw and SymbolDraw is
            // filed by item kind into the front categories and never reaches symbolDictionary.
            if (entity.FrontDraw) {
                // Each item kind is tested on its own, so one entity can enter several categories
                // and be painted in each of those layers. Example: a front entity with GDI and
                // text items goes into frontGdiDictionary and frontTextDictionary.
                if (!entity.IsGdiItemsEmpty()) {
                    this.frontGdiDictionary[entity.ID] = entity;
                }
                if (!entity.IsTextItemsEmpty()) {
                    this.frontTextDictionary[entity.ID] = entity;
                }
                // Front entities share the image and mark dictionaries with plain entities. Only
                // the GDI, text and fill kinds have separate front dictionaries, so a front image
                // is layered exactly like a plain one.
                if (!entity.IsFrontImageItemsEmpty()) {
                    this.frontImageDictionary[entity.ID] = entity;
                }
                if (!entity.IsBackImageItemsEmpty()) {
                    this.backImageDictionary[entity.ID] = entity;
                }
                if (!entity.IsFillItemsEmpty()) {
                    this.frontFillDictionary[entity.ID] = entity;
                }
                if (!entity.IsMarkItemsEmpty()) {
                    this.markDictionary[entity.ID] = entity;
                }
            } else if (entity.SymbolDraw) {
                this.symbolDictionary[entity.ID] = entity;
            } else if (entity.BehindExternal) {
                this.behindExternalDictionary[entity.ID] = entity;
            } else if (entity.ElectricWireDraw) {
                this.electricWireDictionary[entity.ID] = entity;
            } else {
                // Plain entities mirror the front branch, but their GDI, text and fill items go
                // into the normal dictionaries. If every item test fails, the entity joins no
                // category and no drawing or export pass will paint it.
                if (!entity.IsGdiItemsEmpty()) {
                    this.gdiDictionary[entity.ID] = entity;
                }
                if (!entity.IsTextItemsEmpty()) {
                    this.textDictionary[entity.ID] = entity;
                }
                if (!entity.IsFrontImageItemsEmpty()) {
                    this.frontImageDictionary[entity.ID] = entity;
                }
                if (!entity.IsBackImageItemsEmpty()) {
                    this.backImageDictionary[entity.ID] = entity;
                }
                if (!entity.IsFillItemsEmpty()) {
                    this.fillDictionary[entity.ID] = entity;
                }
                if (!entity.IsMarkItemsEmpty()) {
                    this.markDictionary[entity.ID] = entity;
                }
            }

            // Placed after all dictionary writes, so this instance stays reachable until the whole
            // registration has finished.
            GC.KeepAlive(this);
        }
        /// <summary>
        /// DrawEntity をコレクションおよびリストから削除します。
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>削除した DrawEntity</returns>
        public DrawEntity Remove(uint id) {
            // Same bookkeeping as Delete, but the entity is returned instead of being passed to
            // Clear, so the caller can register it again, as ToTail does. Returns null when the ID
            // is unknown.
            DrawEntity temp = null;
            if (this.dictionary.ContainsKey(id)) {
                temp = this.dictionary[id];
                this.dictionary.Remove(id);
                // head and tail are moved to the entity's own neighbours before temp.Remove()
                // runs, while those links are still in place. Example: in the list A, B, C,
                // removing A makes B the head, and removing C makes B the tail.
                if (temp == this.head) {
                    this.head = temp.next;
                }
                if (temp == this.tail) {
                    this.tail = temp.prev;
                }
                // The list ends have already been adjusted, so the entity's own Remove only has to
                // splice it out of the list.
                temp.Remove();
            }
            // These removals run even when the ID was not in the master dictionary.
            // Dictionary.Remove returns false for a missing key without throwing, so an unknown ID
            // leaves everything unchanged.
            this.gdiDictionary.Remove(id);
            this.textDictionary.Remove(id);
            this.frontImageDictionary.Remove(id);
            this.backImageDictionary.Remove(id);
            this.fillDictionary.Remove(id);
            this.markDictionary.Remove(id);
            this.symbolDictionary.Remove(id);
            this.frontGdiDictionary.Remove(id);
            this.frontTextDictionary.Remove(id);
            this.frontFillDictionary.Remove(id);
            this.behindExternalDictionary.Remove(id);
            this.electricWireDictionary.Remove(id);

            GC.KeepAlive(this);
            // null when the ID was not registered, so callers such as ToTail must test for null
            // before using the result.
            return temp;
        }
        /// <summary>
        /// DrawEntity をコレクションおよびリストから削除します。
        /// </summary>
        /// <param name="id">ID</param>
        public void Delete(uint id) {
            // Unlike Remove, this returns nothing and also calls Clear on the entity, so the
            // entity is not meant to be added again. Add calls it for replacements and
            // DeleteInUpdateDrawLayer calls it for each flagged entity.
            if (this.dictionary.ContainsKey(id)) {
                DrawEntity temp = this.dictionary[id];
                this.dictionary.Remove(id);
                // The list ends are taken from the entity's neighbours before its own Remove runs,
                // for the same reason as in Remove above.
                if (temp == this.head) {
                    this.head = temp.next;
                }
                if (temp == this.tail) {
                    this.tail = temp.prev;
                }
                temp.Remove();
                // Clear runs only after the entity has been dropped from the dictionary and
                // unlinked, so the collection never holds a cleared entity under this ID.
                temp.Clear();
            }
            // Every category is purged without first checking which ones the entity was filed in;
            // a missing key is simply ignored.
            this.gdiDictionary.Remove(id);
            this.textDictionary.Remove(id);
            this.frontImageDictionary.Remove(id);
            this.backImageDictionary.Remove(id);
            this.fillDictionary.Remove(id);
            this.markDictionary.Remove(id);
            this.symbolDictionary.Remove(id);
            this.frontGdiDictionary.Remove(id);
            this.frontTextDictionary.Remove(id);
            this.frontFillDictionary.Remove(id);
            this.behindExternalDictionary.Remove(id);
            this.electricWireDictionary.Remove(id);

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 範囲変更した DrawEntity を削除します。
        /// </summary>
        public void DeleteInUpdateDrawLayer() {
            // Walks the linked list from head and deletes each entity whose
            // Entity.UpdateDrawEntityInUpdateDrawLayer is set. Entities detached with RemoveList
            // are not visited and stay registered even when flagged.
            DrawEntity entity = this.head;
            if (entity != null) {
                do {
                    // The successor is saved before Delete runs, because Delete unlinks the
                    // current entity and may move head or tail. Example: in the list A, B, C with
                    // only B flagged, temp holds C, B is deleted, and the walk goes on from C.
                    DrawEntity temp = entity.next;
                    if (entity.Entity.UpdateDrawEntityInUpdateDrawLayer) {
                        // Goes through Delete rather than Remove, so each flagged entity is also
                        // passed to Clear and removed from every category.
                        this.Delete(entity.ID);
                    }
                    entity = temp;
                } while (entity != null);
            }
        }
        /// <summary>
        /// すべての DrawEntity を削除します。
        /// </summary>
        public void DeleteAll() {
            // Walks the master dictionary rather than the list, so entities detached with
            // RemoveList are also passed to Clear. The enumeration ends before any dictionary is
            // emptied, so the collection is not changed while it is being read.
            using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = dictionary.Values.GetEnumerator()) {
                if (enumerator.MoveNext()) {
                    do {
                        enumerator.Current.Clear();
                    } while (enumerator.MoveNext());
                }
            }
            // After every entity has been cleared, all thirteen dictionaries are emptied. The list
            // is dropped by nulling head and tail rather than by unlinking each entity one by one.
            dictionary.Clear();
            gdiDictionary.Clear();
            textDictionary.Clear();
            frontImageDictionary.Clear();
            backImageDictionary.Clear();
            fillDictionary.Clear();
            markDictionary.Clear();
            symbolDictionary.Clear();
            frontGdiDictionary.Clear();
            frontTextDictionary.Clear();
            frontFillDictionary.Clear();
            behindExternalDictionary.Clear();
            electricWireDictionary.Clear();
            // Once head and tail are null, Add treats the next entity as the start of a new list.
            head = null;
            tail = null;
        }
        /// <summary>
        /// DrawEntity をリストから削除します。
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>削除した DrawEntity</returns>
        public DrawEntity RemoveList(uint id) {
            // Takes the entity out of the linked list only. It stays in the master dictionary and
            // in every category, so Count, Find and the drawing and export passes still see it,
            // while Head, Tail, DeleteInUpdateDrawLayer and DeleteList no longer do. Returns null
            // for an unknown ID.
            DrawEntity temp = null;
            if (dictionary.ContainsKey(id)) {
                temp = this.dictionary[id];
                // The ends are taken from the entity's neighbours before temp.Remove() splices it
                // out, exactly as in Remove.
                if (temp == this.head) {
                    this.head = temp.next;
                }
                if (temp == this.tail) {
                    this.tail = temp.prev;
                }
                temp.Remove();
            }
            GC.KeepAlive(this);
            return temp;
        }
        /// <summary>
        /// DrawEntity をリストから削除します。
        /// </summary>
        public void DeleteList() {
            // Walks the list from head and calls Clear on each linked entity, then empties every
            // dictionary. Unlike DeleteAll, entities detached with RemoveList are dropped from the
            // dictionaries without being passed to Clear.
            DrawEntity entity = this.head;
            if (entity != null) {
                do {
                    entity.Clear();
                    // The step to the next entity reads entity.next after Clear has already run on
                    // that entity.
                    entity = entity.next;
                } while (entity != null);
            }
            // The dictionaries are emptied only after the walk, so the walk runs over an unchanged
            // list.
            dictionary.Clear();
            gdiDictionary.Clear();
            textDictionary.Clear();
            frontImageDictionary.Clear();
            backImageDictionary.Clear();
            fillDictionary.Clear();
            markDictionary.Clear();
            symbolDictionary.Clear();
            frontGdiDictionary.Clear();
            frontTextDictionary.Clear();
            frontFillDictionary.Clear();
            behindExternalDictionary.Clear();
            electricWireDictionary.Clear();
            head = null;
            tail = null;
        }
        /// <summary>
        /// DrawEntity を削除し、最後尾に登録します。
        /// </summary>
        /// <param name="id">ID</param>
        public void ToTail(uint id) {
            // Uses Remove rather than Delete, so the entity is not cleared. Add then finds nothing
            // to replace, appends the entity at the tail and files it into categories again from
            // its current flags and items. Example: the list A, B, C becomes B, C, A after ToTail
            // on A's ID. An unknown ID does nothing.
            DrawEntity entity = this.Remove(id);
            if (entity != null) {
                this.Add(entity);
            }
        }
        /// <summary>
        /// 指定した ID が含まれているかどうかチェックします。
        /// </summary>
        /// <param name="id">ID</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(uint id) {
            // Reads only the master dictionary, so it also returns true for an entity detached
            // from the list with RemoveList. The attribute above makes the bool cross to unmanaged
            // callers as a single byte.
            bool value = this.dictionary.ContainsKey(id);

            GC.KeepAlive(this);
            return value;
        }
        /// <summary>
        /// DrawEntity を ID で検索します。
        /// </summary>
        /// <param name="id">ID</param>
        public DrawEntity Find(uint id) {
            DrawEntity entity = null;
            // TryGetValue does the lookup and the read in one step. On a miss it leaves entity
            // null, and null is returned without a KeepAlive call.
            if (dictionary.TryGetValue(id, out entity)) {
                GC.KeepAlive(this);
                return entity;
            } else {
                return null;
            }
        }
        /// <summary>
        /// Paints only the first layer of Draw. Calling DrawBehindExternal, DrawOnlyBackImage and
        /// DrawWithoutBack in that order gives the same result as one Draw call, which lets a
        /// caller split the layers around other painting.
        /// </summary>
        public void DrawBehindExternal(DrawingResource drawingResource) {
            // This guard is used by every block: an empty category is skipped, nothing starts if
            // Cancel is already set, and Cancel is tested again after each entity. A cancel raised
            // during painting therefore stops the current category, and every later category sees
            // Cancel set and does not start.
            if (behindExternalDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    // The enumerator sits in a using block, so it is disposed even when the loop
                    // breaks. The do/while after a first MoveNext visits the same items as a
                    // foreach would.
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = behindExternalDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.Draw(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// The second layer of Draw on its own: back images only, painted over behind-external
        /// entities and under everything DrawWithoutBack draws.
        /// </summary>
        public void DrawOnlyBackImage(DrawingResource drawingResource) {
            if (backImageDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = backImageDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Passes false, the value every back-image call in this class
                                // uses; all front-image calls pass true.
                                enumerator.Current.DrawImageItems(drawingResource, false);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 背景画像 を除いて描画を行います。
        /// </summary>
        public void DrawWithoutBack(DrawingResource drawingResource) {
            // Draw without its first two layers. BeginGdi is called outside every Cancel check, so
            // it always has its EndGdi partner below, even when the pass is cancelled or both
            // categories are empty.
            drawingResource.BeginGdi();
            if (fillDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = fillDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Fills are drawn before GDI items inside the same GDI block, so
                                // outlines and lines cover the filled areas.
                                enumerator.Current.DrawFillItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // This block runs even if the fill block broke on cancel; its own Cancel check then
            // skips it, so the pass falls straight through to EndGdi.
            if (gdiDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = gdiDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawGdiItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // The first GDI block is closed here, before wires, text, symbols and front images,
            // which are all drawn outside it.
            drawingResource.EndGdi();
            // Wires are drawn with the entity's full Draw, above plain fills and GDI items and
            // below plain text.
            if (electricWireDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = electricWireDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.Draw(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // Plain text is drawn above the wires and the first GDI block.
            if (textDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = textDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawTextItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // Symbols use full Draw and come after plain text, so they can cover it.
            if (symbolDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = symbolDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.Draw(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // Passes true for front images, which sit above symbols and below the second GDI
            // block.
            if (frontImageDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontImageDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawImageItems(drawingResource, true);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // A second GDI block is opened for front fills and front GDI items, so every front
            // GDI-kind item lands above all plain layers and front images.
            drawingResource.BeginGdi();
            if (frontFillDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontFillDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Front fills come first in the second block, so front GDI items
                                // are drawn over them.
                                enumerator.Current.DrawFillItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (frontGdiDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontGdiDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Front GDI items close the second block, just before EndGdi.
                                enumerator.Current.DrawGdiItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // The second GDI block is closed before front text and marks, which are drawn outside
            // it.
            drawingResource.EndGdi();
            // Front text comes after the second GDI block, so it sits above front fills and front
            // GDI items.
            if (frontTextDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontTextDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawTextItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // Marks are the top layer, painted in three passes: ordinary non-baseline marks, then
            // non-baseline marks whose Entity.FixColor is not 0, then ArchiBaseLine marks.
            // Example: A is ordinary, B has a fixed color, C is a baseline mark; the paint order
            // is A, B, C whatever order the dictionary gives.
            if (markDictionary.Count > 0 && drawingResource.Cancel == false) {
                // Collects non-baseline marks with a nonzero FixColor during the first pass, so
                // that the second pass paints them above the ordinary marks.
                List<DrawEntity> list = new List<DrawEntity>();
                using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = markDictionary.Values.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        DrawEntity current = null;
                        do {
                            current = enumerator.Current;
                            // ArchiBaseLine marks are ignored here and picked up by the third
                            // pass. A cancel breaks only after an ordinary mark has been painted,
                            // and then the deferred list is left unfinished.
                            if (current.ArchiBaseLine == false) {
                                if (current.Entity.FixColor == 0) {
                                    current.DrawMarkItems(drawingResource);
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                } else {
                                    list.Add(current);
                                }
                            }
                        } while (enumerator.MoveNext());
                    }
                }
                // The second pass runs only if the first pass was not cancelled. It paints the
                // deferred marks in the order they were collected.
                if (drawingResource.Cancel == false) {
                    using (List<DrawEntity>.Enumerator enumerator = list.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawMarkItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
                // Third pass: a fresh walk over the same mark dictionary that paints only
                // ArchiBaseLine marks, so they end up above all other marks.
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = markDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.ArchiBaseLine == true) {
                                    current.DrawMarkItems(drawingResource);
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }

            // Placed after the last pass, so this instance stays reachable until all painting has
            // finished.
            GC.KeepAlive(this);
        }
        /// <summary>
        /// DrawEntities に含まれている DrawEntity を描画を行います。
        /// </summary>
        public void Draw(DrawingResource drawingResource) {
            // Paints every category in the full layer order: behind-external, back images, a GDI
            // block with fills then GDI items, wires, text, symbols, front images, a second GDI
            // block with front fills then front GDI items, front text, and the three mark passes.
            // Each category is skipped once Cancel is set.
            if (behindExternalDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = behindExternalDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Behind-external entities are drawn whole with their own Draw as
                                // the very first layer.
                                enumerator.Current.Draw(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // Back images come second and are drawn with the flag set to false, under every later
            // layer.
            if (backImageDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = backImageDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawImageItems(drawingResource, false);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // BeginGdi is outside the Cancel checks, so it stays paired with the EndGdi below even
            // when the pass has been cancelled.
            drawingResource.BeginGdi();
            if (fillDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = fillDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Fills come before GDI items inside the first block, so the GDI
                                // items are drawn over them.
                                enumerator.Current.DrawFillItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (gdiDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = gdiDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawGdiItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // The first GDI block is closed before the non-GDI layers that follow.
            drawingResource.EndGdi();
            if (electricWireDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = electricWireDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Wires are drawn whole, above the first GDI block.
                                enumerator.Current.Draw(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (textDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = textDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Plain text sits above the wires and below symbols.
                                enumerator.Current.DrawTextItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (symbolDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = symbolDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Symbols are drawn whole and can cover plain text.
                                enumerator.Current.Draw(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (frontImageDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontImageDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Front images are drawn with true, above symbols.
                                enumerator.Current.DrawImageItems(drawingResource, true);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // The second GDI block holds the front fill and front GDI categories, in that order.
            drawingResource.BeginGdi();
            if (frontFillDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontFillDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawFillItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (frontGdiDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontGdiDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawGdiItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // The second GDI block is closed before front text and marks.
            drawingResource.EndGdi();
            if (frontTextDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontTextDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Front text is the last layer before marks.
                                enumerator.Current.DrawTextItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // The same three mark passes as in DrawWithoutBack: ordinary marks first, fixed-color
            // marks deferred to the second pass, and ArchiBaseLine marks last.
            if (markDictionary.Count > 0 && drawingResource.Cancel == false) {
                List<DrawEntity> list = new List<DrawEntity>();
                using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = markDictionary.Values.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        DrawEntity current = null;
                        do {
                            current = enumerator.Current;
                            if (current.ArchiBaseLine == false) {
                                if (current.Entity.FixColor == 0) {
                                    current.DrawMarkItems(drawingResource);
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                } else {
                                    // Marks with a nonzero FixColor are only collected here; their
                                    // DrawMarkItems call waits until the second pass.
                                    list.Add(current);
                                }
                            }
                        } while (enumerator.MoveNext());
                    }
                }
                // The deferred marks are painted only if nothing was cancelled during the first
                // pass.
                if (drawingResource.Cancel == false) {
                    using (List<DrawEntity>.Enumerator enumerator = list.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawMarkItems(drawingResource);
                                if (drawingResource.Cancel) {
                                    break;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
                // A separate walk paints only ArchiBaseLine marks, so they end up on top of
                // everything.
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = markDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.ArchiBaseLine == true) {
                                    current.DrawMarkItems(drawingResource);
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 選択状態、または編集中状態を描画します。
        /// </summary>
        /// <param name="drawingResource">描画リソース</param>
        /// <param name="external">外部</param>
        public void DrawSelect(DrawingResource drawingResource, [MarshalAs(UnmanagedType.U1)] bool external) {
            // Draws the entities that are selected or being edited. It walks the same layer order
            // as Draw, but only for entities whose NotSearch is false and whose Entity reports
            // IsDrawEditingColor or IsDrawSelectColor, painting them inside fix-color scopes
            // opened on the resource. The selected color is chosen once from the external flag.
            Color color;
            if (external) {
                color = Application.SystemColors.SelectedExternalEntity;
            } else {
                color = Application.SystemColors.SelectedEntity;
            }
            // Records which fix-color scope is open: false means the selected color, true means
            // the editing color. It is reset to false each time a new selected scope is opened.
            bool editing = false;
            // The selected scope is opened before any Cancel check, so every EndFixColor call
            // later in the method has a matching begin, even when all categories are empty or the
            // pass is cancelled.
            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
            if (behindExternalDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = behindExternalDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                // Entities with NotSearch set are skipped entirely, including the
                                // Cancel test, so a cancel is only noticed after an entity that
                                // was actually considered.
                                if (current.NotSearch == false) {
                                    // The editing color takes priority: an entity that reports
                                    // both flags is drawn in the editing color, and an entity that
                                    // reports neither is not drawn.
                                    if (current.Entity.IsDrawEditingColor) {
                                        // The scope is switched only when the needed color
                                        // changes. Example: the sequence selected, editing,
                                        // editing, selected gives one switch to editing and one
                                        // switch back, not four.
                                        if (editing == false) {
                                            drawingResource.EndFixColor();
                                            Color editingColor = Application.SystemColors.EditingEntity;
                                            drawingResource.BeginFixColor(editingColor, DrawingResource.FixColorFlags.Editing);
                                            editing = true;
                                        }
                                        // Behind-external entities are drawn whole, as in Draw,
                                        // but under whichever fix color is open at the time.
                                        current.Draw(drawingResource);
                                    } else if (current.Entity.IsDrawSelectColor) {
                                        // Going back from the editing color reopens the selected
                                        // scope with the color chosen at the top of the method, so
                                        // external and internal selections keep their own colors.
                                        if (editing == true) {
                                            drawingResource.EndFixColor();
                                            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                                            editing = false;
                                        }
                                        current.Draw(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
// backImageDictionary 以外描画した状態から開始
            if (backImageDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = backImageDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                // Back images follow the same NotSearch filter and color
                                // switching, drawn with the flag set to false. The editing state
                                // carries over from the behind-external block, because no new
                                // scope was opened between them.
                                if (current.NotSearch == false) {
                                    if (current.Entity.IsDrawEditingColor) {
                                        if (editing == false) {
                                            drawingResource.EndFixColor();
                                            Color editingColor = Application.SystemColors.EditingEntity;
                                            drawingResource.BeginFixColor(editingColor, DrawingResource.FixColorFlags.Editing);
                                            editing = true;
                                        }
                                        // Drawn in the editing color.
                                        current.DrawImageItems(drawingResource, false);
                                    } else if (current.Entity.IsDrawSelectColor) {
                                        if (editing == true) {
                                            drawingResource.EndFixColor();
                                            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                                            editing = false;
                                        }
                                        // Drawn in the selected color.
                                        current.DrawImageItems(drawingResource, false);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
// backImageDictionary 描画した状態から開始
// GDI + 描画色変更初期化
            drawingResource.EndFixColor();
            // The GDI block is opened between closing one fix-color scope and opening the next, so
            // the scope used for fills and GDI items sits entirely inside the GDI block.
            drawingResource.BeginGdi();
            // The new scope starts with the selected color, so the flag is reset to match it;
            // otherwise the first editing entity would not trigger a switch.
            editing = false;
            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
            if (fillDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = fillDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.NotSearch == false) {
                                    if (current.Entity.IsDrawEditingColor) {
                                        if (editing == false) {
                                            drawingResource.EndFixColor();
                                            Color editingColor = Application.SystemColors.EditingEntity;
                                            drawingResource.BeginFixColor(editingColor, DrawingResource.FixColorFlags.Editing);
                                            editing = true;
                                        }
                                        // Fills use DrawFillItems in whichever color is open,
                                        // before the GDI items of the same block.
                                        current.DrawFillItems(drawingResource);
                                    } else if (current.Entity.IsDrawSelectColor) {
                                        if (editing == true) {
                                            drawingResource.EndFixColor();
                                            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                                            editing = false;
                                        }
                                        current.DrawFillItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // Plain GDI items share the fill block's scope, so an editing color left open by the
            // last fill carries into the first GDI item.
            if (gdiDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = gdiDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.NotSearch == false) {
                                    if (current.Entity.IsDrawEditingColor) {
                                        if (editing == false) {
                                            drawingResource.EndFixColor();
                                            Color editingColor = Application.SystemColors.EditingEntity;
                                            drawingResource.BeginFixColor(editingColor, DrawingResource.FixColorFlags.Editing);
                                            editing = true;
                                        }
                                        current.DrawGdiItems(drawingResource);
                                    } else if (current.Entity.IsDrawSelectColor) {
                                        if (editing == true) {
                                            drawingResource.EndFixColor();
                                            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                                            editing = false;
                                        }
                                        current.DrawGdiItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // The inner fix-color scope is closed before the GDI block around it, the reverse of
            // the order in which they were opened.
            drawingResource.EndFixColor();
            drawingResource.EndGdi();
// GDI + 描画色変更初期化
// electricWireDictionary + 描画色変更初期化
            editing = false;
            // One selected scope covers wires, text, symbols and front images, so the editing
            // state flows from one of these categories into the next.
            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
            if (electricWireDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = electricWireDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.NotSearch == false) {
                                    if (current.Entity.IsDrawEditingColor) {
                                        if (editing == false) {
                                            drawingResource.EndFixColor();
                                            Color editingColor = Application.SystemColors.EditingEntity;
                                            drawingResource.BeginFixColor(editingColor, DrawingResource.FixColorFlags.Editing);
                                            editing = true;
                                        }
                                        // Wires are drawn whole in the current color.
                                        current.Draw(drawingResource);
                                    } else if (current.Entity.IsDrawSelectColor) {
                                        if (editing == true) {
                                            drawingResource.EndFixColor();
                                            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                                            editing = false;
                                        }
                                        current.Draw(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (textDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = textDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.NotSearch == false) {
                                    if (current.Entity.IsDrawEditingColor) {
                                        if (editing == false) {
                                            drawingResource.EndFixColor();
                                            Color editingColor = Application.SystemColors.EditingEntity;
                                            drawingResource.BeginFixColor(editingColor, DrawingResource.FixColorFlags.Editing);
                                            editing = true;
                                        }
                                        // Plain text is drawn with DrawTextItems in the current
                                        // color.
                                        current.DrawTextItems(drawingResource);
                                    } else if (current.Entity.IsDrawSelectColor) {
                                        if (editing == true) {
                                            drawingResource.EndFixColor();
                                            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                                            editing = false;
                                        }
                                        current.DrawTextItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (symbolDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = symbolDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.NotSearch == false) {
                                    if (current.Entity.IsDrawEditingColor) {
                                        if (editing == false) {
                                            drawingResource.EndFixColor();
                                            Color editingColor = Application.SystemColors.EditingEntity;
                                            drawingResource.BeginFixColor(editingColor, DrawingResource.FixColorFlags.Editing);
                                            editing = true;
                                        }
                                        // Symbols are drawn whole in the current color.
                                        current.Draw(drawingResource);
                                    } else if (current.Entity.IsDrawSelectColor) {
                                        if (editing == true) {
                                            drawingResource.EndFixColor();
                                            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                                            editing = false;
                                        }
                                        current.Draw(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (frontImageDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontImageDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.NotSearch == false) {
                                    if (current.Entity.IsDrawEditingColor) {
                                        if (editing == false) {
                                            drawingResource.EndFixColor();
                                            Color editingColor = Application.SystemColors.EditingEntity;
                                            drawingResource.BeginFixColor(editingColor, DrawingResource.FixColorFlags.Editing);
                                            editing = true;
                                        }
                                        // Front images are drawn with true, the same flag as in
                                        // Draw.
                                        current.DrawImageItems(drawingResource, true);
                                    } else if (current.Entity.IsDrawSelectColor) {
                                        if (editing == true) {
                                            drawingResource.EndFixColor();
                                            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                                            editing = false;
                                        }
                                        current.DrawImageItems(drawingResource, true);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // The scope spanning wires through front images is closed before the second GDI block
            // opens, so scopes never straddle a GDI block boundary.
            drawingResource.EndFixColor();
// electricWireDictionary 描画した状態から開始
// GDI + 描画色変更初期化
            drawingResource.BeginGdi();
            editing = false;
            // The front GDI block gets its own selected scope with editing reset, nested inside
            // the GDI block just as the first one was.
            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
            if (frontFillDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontFillDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.NotSearch == false) {
                                    if (current.Entity.IsDrawEditingColor) {
                                        if (editing == false) {
                                            drawingResource.EndFixColor();
                                            Color editingColor = Application.SystemColors.EditingEntity;
                                            drawingResource.BeginFixColor(editingColor, DrawingResource.FixColorFlags.Editing);
                                            editing = true;
                                        }
                                        // Front fills come first in the second block, in the
                                        // current color.
                                        current.DrawFillItems(drawingResource);
                                    } else if (current.Entity.IsDrawSelectColor) {
                                        if (editing == true) {
                                            drawingResource.EndFixColor();
                                            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                                            editing = false;
                                        }
                                        current.DrawFillItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (frontGdiDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontGdiDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.NotSearch == false) {
                                    if (current.Entity.IsDrawEditingColor) {
                                        if (editing == false) {
                                            drawingResource.EndFixColor();
                                            Color editingColor = Application.SystemColors.EditingEntity;
                                            drawingResource.BeginFixColor(editingColor, DrawingResource.FixColorFlags.Editing);
                                            editing = true;
                                        }
                                        // Front GDI items follow front fills in the same scope.
                                        current.DrawGdiItems(drawingResource);
                                    } else if (current.Entity.IsDrawSelectColor) {
                                        if (editing == true) {
                                            drawingResource.EndFixColor();
                                            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                                            editing = false;
                                        }
                                        current.DrawGdiItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // The inner scope is closed first, then the GDI block.
            drawingResource.EndFixColor();
            drawingResource.EndGdi();
// GDI + 描画色変更初期化
            editing = false;
            // A final selected scope covers front text and both mark passes.
            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
            if (frontTextDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontTextDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.NotSearch == false) {
                                    if (current.Entity.IsDrawEditingColor) {
                                        if (editing == false) {
                                            drawingResource.EndFixColor();
                                            Color editingColor = Application.SystemColors.EditingEntity;
                                            drawingResource.BeginFixColor(editingColor, DrawingResource.FixColorFlags.Editing);
                                            editing = true;
                                        }
                                        // Front text is drawn in the current color.
                                        current.DrawTextItems(drawingResource);
                                    } else if (current.Entity.IsDrawSelectColor) {
                                        if (editing == true) {
                                            drawingResource.EndFixColor();
                                            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                                            editing = false;
                                        }
                                        current.DrawTextItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // Marks are drawn in two passes here, non-baseline and then ArchiBaseLine. Unlike
            // Draw, fixed-color marks are not deferred, because every mark is painted in the
            // selected or editing color anyway.
            if (markDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = markDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                // NotSearch and the baseline test are combined, so a skipped mark
                                // also skips the Cancel check.
                                if ((current.NotSearch == false) && (current.ArchiBaseLine == false)) {
                                    if (current.Entity.IsDrawEditingColor) {
                                        if (editing == false) {
                                            drawingResource.EndFixColor();
                                            Color editingColor = Application.SystemColors.EditingEntity;
                                            drawingResource.BeginFixColor(editingColor, DrawingResource.FixColorFlags.Editing);
                                            editing = true;
                                        }
                                        current.DrawMarkItems(drawingResource);
                                    } else if (current.Entity.IsDrawSelectColor) {
                                        if (editing == true) {
                                            drawingResource.EndFixColor();
                                            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                                            editing = false;
                                        }
                                        current.DrawMarkItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
                // The second pass runs only if the first was not cancelled and picks up
                // ArchiBaseLine marks that are selected or being edited.
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = markDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if ((current.NotSearch == false) && (current.ArchiBaseLine == true)) {
                                    if (current.Entity.IsDrawEditingColor) {
                                        if (editing == false) {
                                            drawingResource.EndFixColor();
                                            Color editingColor = Application.SystemColors.EditingEntity;
                                            drawingResource.BeginFixColor(editingColor, DrawingResource.FixColorFlags.Editing);
                                            editing = true;
                                        }
                                        current.DrawMarkItems(drawingResource);
                                    } else if (current.Entity.IsDrawSelectColor) {
                                        if (editing == true) {
                                            drawingResource.EndFixColor();
                                            drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                                            editing = false;
                                        }
                                        current.DrawMarkItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // Closes whichever scope is still open, selected or editing, so the resource leaves
            // the method with no fix color active.
            drawingResource.EndFixColor();

            GC.KeepAlive(this);
        }
        /// <summary>
        /// リズム描画を行います。
        /// </summary>
        /// <param name="drawingResource">描画リソース</param>
        /// <param name="ids">ID 配列</param>
        public void DrawBlink(DrawingResource drawingResource, UInt32Collection ids) {
            // A null or empty ID collection returns at once, without opening a fix-color scope or
            // painting anything.
            if (ids != null && ids.Count != 0) {
                Color rubber = Application.SystemColors.Rubber;
                // A single Rubber scope covers the whole pass; every listed entity is drawn in
                // this one color, with no switching per entity.
                drawingResource.BeginFixColor(rubber, DrawingResource.FixColorFlags.Rubber);

                if (behindExternalDictionary.Count > 0) {
                    if (drawingResource.Cancel == false) {
                        using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = behindExternalDictionary.Values.GetEnumerator()) {
                            if (enumerator.MoveNext()) {
                                DrawEntity current = null;
                                do {
                                    current = enumerator.Current;
                                    // Only entities whose ID is in the collection are drawn; all
                                    // others are passed over in the same layer order as Draw.
                                    if (ids.Contains(current.ID)) {
                                        current.Draw(drawingResource);
                                    }
                                    // Cancel is tested after every entity, including those not in
                                    // the collection, so a cancel stops the category at the next
                                    // step.
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                } while (enumerator.MoveNext());
                            }
                        }
                    }
                }
// backImageDictionary 以外描画した状態から開始
                if (backImageDictionary.Count > 0) {
                    if (drawingResource.Cancel == false) {
                        using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = backImageDictionary.Values.GetEnumerator()) {
                            if (enumerator.MoveNext()) {
                                DrawEntity current = null;
                                do {
                                    current = enumerator.Current;
                                    if (ids.Contains(current.ID)) {
                                        // Back images of listed entities are drawn with the flag
                                        // set to false.
                                        current.DrawImageItems(drawingResource, false);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                } while (enumerator.MoveNext());
                            }
                        }
                    }
                }
// backImageDictionary 描画した状態から開始
// GDI + 色初期化
                drawingResource.BeginGdi();
                // This sits inside the GDI block opened just above, as in Draw; the Rubber scope
                // stays open across the GDI boundary instead of being reopened.
                if (fillDictionary.Count > 0) {
                    if (drawingResource.Cancel == false) {
                        using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = fillDictionary.Values.GetEnumerator()) {
                            if (enumerator.MoveNext()) {
                                DrawEntity current = null;
                                do {
                                    current = enumerator.Current;
                                    if (ids.Contains(current.ID)) {
                                        current.DrawFillItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                } while (enumerator.MoveNext());
                            }
                        }
                    }
                }
                if (gdiDictionary.Count > 0) {
                    if (drawingResource.Cancel == false) {
                        using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = gdiDictionary.Values.GetEnumerator()) {
                            if (enumerator.MoveNext()) {
                                DrawEntity current = null;
                                do {
                                    current = enumerator.Current;
                                    if (ids.Contains(current.ID)) {
                                        // GDI items of listed entities follow their fills inside
                                        // the first block.
                                        current.DrawGdiItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                } while (enumerator.MoveNext());
                            }
                        }
                    }
                }
                drawingResource.EndGdi();
// GDI + 色初期化
                if (electricWireDictionary.Count > 0) {
                    if (drawingResource.Cancel == false) {
                        using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = electricWireDictionary.Values.GetEnumerator()) {
                            if (enumerator.MoveNext()) {
                                DrawEntity current = null;
                                do {
                                    current = enumerator.Current;
                                    if (ids.Contains(current.ID)) {
                                        // Listed wires are drawn whole.
                                        current.Draw(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                } while (enumerator.MoveNext());
                            }
                        }
                    }
                }
                if (textDictionary.Count > 0) {
                    if (drawingResource.Cancel == false) {
                        using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = textDictionary.Values.GetEnumerator()) {
                            if (enumerator.MoveNext()) {
                                DrawEntity current = null;
                                do {
                                    current = enumerator.Current;
                                    if (ids.Contains(current.ID)) {
                                        current.DrawTextItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                } while (enumerator.MoveNext());
                            }
                        }
                    }
                }
                if (symbolDictionary.Count > 0) {
                    if (drawingResource.Cancel == false) {
                        using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = symbolDictionary.Values.GetEnumerator()) {
                            if (enumerator.MoveNext()) {
                                DrawEntity current = null;
                                do {
                                    current = enumerator.Current;
                                    if (ids.Contains(current.ID)) {
                                        // Listed symbols are drawn whole, after plain text.
                                        current.Draw(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                } while (enumerator.MoveNext());
                            }
                        }
                    }
                }
                if (frontImageDictionary.Count > 0) {
                    if (drawingResource.Cancel == false) {
                        using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontImageDictionary.Values.GetEnumerator()) {
                            if (enumerator.MoveNext()) {
                                DrawEntity current = null;
                                do {
                                    current = enumerator.Current;
                                    if (ids.Contains(current.ID)) {
                                        // Front images of listed entities are drawn with true.
                                        current.DrawImageItems(drawingResource, true);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                } while (enumerator.MoveNext());
                            }
                        }
                    }
                }
// electricWireDictionary 描画した状態から開始
// GDI + 色初期化
                drawingResource.BeginGdi();
                // Front fills of listed entities open the second GDI block.
                if (frontFillDictionary.Count > 0) {
                    if (drawingResource.Cancel == false) {
                        using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontFillDictionary.Values.GetEnumerator()) {
                            if (enumerator.MoveNext()) {
                                DrawEntity current = null;
                                do {
                                    current = enumerator.Current;
                                    if (ids.Contains(current.ID)) {
                                        current.DrawFillItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                } while (enumerator.MoveNext());
                            }
                        }
                    }
                }
                if (frontGdiDictionary.Count > 0) {
                    if (drawingResource.Cancel == false) {
                        using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontGdiDictionary.Values.GetEnumerator()) {
                            if (enumerator.MoveNext()) {
                                DrawEntity current = null;
                                do {
                                    current = enumerator.Current;
                                    if (ids.Contains(current.ID)) {
                                        // Front GDI items of listed entities follow, before
                                        // EndGdi.
                                        current.DrawGdiItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                } while (enumerator.MoveNext());
                            }
                        }
                    }
                }
                drawingResource.EndGdi();
// GDI + 色初期化
                if (frontTextDictionary.Count > 0) {
                    if (drawingResource.Cancel == false) {
                        using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontTextDictionary.Values.GetEnumerator()) {
                            if (enumerator.MoveNext()) {
                                DrawEntity current = null;
                                do {
                                    current = enumerator.Current;
                                    if (ids.Contains(current.ID)) {
                                        // Front text of listed entities is drawn after the second
                                        // GDI block.
                                        current.DrawTextItems(drawingResource);
                                    }
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                } while (enumerator.MoveNext());
                            }
                        }
                    }
                }
                // Two mark passes, non-baseline then ArchiBaseLine, with no fixed-color deferral
                // because everything here is drawn in the Rubber color.
                if (markDictionary.Count > 0) {
                    if (drawingResource.Cancel == false) {
                        using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = markDictionary.Values.GetEnumerator()) {
                            if (enumerator.MoveNext()) {
                                DrawEntity current = null;
                                do {
                                    current = enumerator.Current;
                                    if (current.ArchiBaseLine == false) {
                                        if (ids.Contains(current.ID)) {
                                            current.DrawMarkItems(drawingResource);
                                        }
                                        // In each mark pass, Cancel is tested only for marks of
                                        // that pass's kind; marks of the other kind are passed
                                        // over without a check.
                                        if (drawingResource.Cancel) {
                                            break;
                                        }
                                    }
                                } while (enumerator.MoveNext());
                            }
                        }
                    }
                    if (drawingResource.Cancel == false) {
                        using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = markDictionary.Values.GetEnumerator()) {
                            if (enumerator.MoveNext()) {
                                DrawEntity current = null;
                                do {
                                    current = enumerator.Current;
                                    if (current.ArchiBaseLine == true) {
                                        if (ids.Contains(current.ID)) {
                                            current.DrawMarkItems(drawingResource);
                                        }
                                        if (drawingResource.Cancel) {
                                            break;
                                        }
                                    }
                                } while (enumerator.MoveNext());
                            }
                        }
                    }
                }
                // Closes the Rubber scope opened at the start; this line runs only on the
                // non-empty path that opened it.
                drawingResource.EndFixColor();

                GC.KeepAlive(this);
            } else {

                // The empty-collection branch also calls KeepAlive before it returns, matching the
                // other branch.
                GC.KeepAlive(this);
                return;
            }
        }
        /// <summary>
        /// 表示レイヤのサムネイルを描画します。
        /// </summary>
        /// <param name="drawingResource">描画リソース</param>
        public void DrawLayerThumbnail(DrawingResource drawingResource, UInt32Collection layerIDs) {
            // Draws a thumbnail of the entities whose DrawLayer is not null and whose layer ID is
            // in layerIDs, in Draw's layer order. Cancel is tested only before each category
            // starts, so a cancel raised during painting takes effect at the next category.
            // ArchiBaseLine marks are never drawn here.
            if (behindExternalDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = behindExternalDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                DrawLayer layer = current.DrawLayer;
                                // An entity without a DrawLayer is left out. The null test comes
                                // first, so layerIDs is never asked about a missing layer.
                                if (layer != null && (layerIDs.Contains(layer.ID))) {
                                    current.Draw(drawingResource);
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (backImageDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = backImageDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                DrawLayer layer = current.DrawLayer;
                                if (layer != null && (layerIDs.Contains(layer.ID))) {
                                    // Back images of matching layers are drawn with the flag set
                                    // to false.
                                    current.DrawImageItems(drawingResource, false);
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // BeginGdi and EndGdi bracket fills and GDI items just as in Draw, and are called
            // whether or not Cancel is set.
            drawingResource.BeginGdi();
            if (fillDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = fillDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                DrawLayer layer = current.DrawLayer;
                                if (layer != null && (layerIDs.Contains(layer.ID))) {
                                    current.DrawFillItems(drawingResource);
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (gdiDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = gdiDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                DrawLayer layer = current.DrawLayer;
                                if (layer != null && (layerIDs.Contains(layer.ID))) {
                                    // GDI items of matching layers follow their fills inside the
                                    // block.
                                    current.DrawGdiItems(drawingResource);
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            drawingResource.EndGdi();
            if (electricWireDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = electricWireDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                DrawLayer layer = current.DrawLayer;
                                if (layer != null && (layerIDs.Contains(layer.ID))) {
                                    // Wires of matching layers are drawn whole.
                                    current.Draw(drawingResource);
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (textDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = textDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                DrawLayer layer = current.DrawLayer;
                                if (layer != null && (layerIDs.Contains(layer.ID))) {
                                    current.DrawTextItems(drawingResource);
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (symbolDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = symbolDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                DrawLayer layer = current.DrawLayer;
                                if (layer != null && (layerIDs.Contains(layer.ID))) {
                                    // Symbols of matching layers are drawn whole.
                                    current.Draw(drawingResource);
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (frontImageDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontImageDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                DrawLayer layer = current.DrawLayer;
                                if (layer != null && (layerIDs.Contains(layer.ID))) {
                                    // Front images of matching layers are drawn with true.
                                    current.DrawImageItems(drawingResource, true);
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // The second GDI block holds front fills and front GDI items of matching layers.
            drawingResource.BeginGdi();
            if (frontFillDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontFillDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                DrawLayer layer = current.DrawLayer;
                                if (layer != null && (layerIDs.Contains(layer.ID))) {
                                    current.DrawFillItems(drawingResource);
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (frontGdiDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontGdiDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                DrawLayer layer = current.DrawLayer;
                                if (layer != null && (layerIDs.Contains(layer.ID))) {
                                    current.DrawGdiItems(drawingResource);
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            drawingResource.EndGdi();
            if (frontTextDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontTextDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                DrawLayer layer = current.DrawLayer;
                                if (layer != null && (layerIDs.Contains(layer.ID))) {
                                    // Front text of matching layers is drawn after the second GDI
                                    // block.
                                    current.DrawTextItems(drawingResource);
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // A single mark pass: ArchiBaseLine marks are skipped, and fixed-color marks are not
            // deferred, so marks are painted in dictionary order.
            if (markDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = markDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.ArchiBaseLine == false) {
                                    DrawLayer layer = current.DrawLayer;
                                    if (layer != null && (layerIDs.Contains(layer.ID))) {
                                        current.DrawMarkItems(drawingResource);
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// レイアウト表示のサムネイルを描画します。
        /// </summary>
        /// <param name="drawingResource">描画リソース</param>
        public void DrawLayoutThumbnail(DrawingResource drawingResource) {
            // Draws every category for a layout thumbnail, with no layer filter. Cancel is tested
            // only before each category, and the marks step leaves ArchiBaseLine marks out, as in
            // the layer thumbnail.
            if (behindExternalDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = behindExternalDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // No Cancel test inside the loop; a category that has started is
                                // always finished.
                                enumerator.Current.Draw(drawingResource);
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (backImageDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = backImageDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Back images are drawn with the flag set to false.
                                enumerator.Current.DrawImageItems(drawingResource, false);
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // GDI block for fills and GDI items, always paired with the EndGdi below.
            drawingResource.BeginGdi();
            if (fillDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = fillDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawFillItems(drawingResource);
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (gdiDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = gdiDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawGdiItems(drawingResource);
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            drawingResource.EndGdi();
            if (electricWireDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = electricWireDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Wires are drawn whole.
                                enumerator.Current.Draw(drawingResource);
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (textDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = textDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawTextItems(drawingResource);
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (symbolDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = symbolDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Symbols are drawn whole.
                                enumerator.Current.Draw(drawingResource);
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (frontImageDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontImageDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Front images are drawn with true.
                                enumerator.Current.DrawImageItems(drawingResource, true);
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            // The second GDI block holds front fills and front GDI items.
            drawingResource.BeginGdi();
            if (frontFillDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontFillDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawFillItems(drawingResource);
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (frontGdiDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontGdiDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.DrawGdiItems(drawingResource);
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            drawingResource.EndGdi();
            if (frontTextDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontTextDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                // Front text is drawn after the second block closes.
                                enumerator.Current.DrawTextItems(drawingResource);
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (markDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = markDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                // Only non-baseline marks are drawn, in dictionary order with no
                                // fixed-color deferral.
                                if (current.ArchiBaseLine == false) {
                                    current.DrawMarkItems(drawingResource);
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// ArchiBaseLine を描画します。
        /// </summary>
        /// <param name="drawingResource">描画リソース</param>
        public void DrawArchiBaseLine(DrawingResource drawingResource) {
            // Draws only the ArchiBaseLine marks that both thumbnails leave out. It calls the
            // entity's full Draw rather than DrawMarkItems, and stops after the entity during
            // which Cancel was set.
            if (markDictionary.Count > 0) {
                if (drawingResource.Cancel == false) {
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = markDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                // Marks without ArchiBaseLine are passed over, and no Cancel test
                                // is made for them.
                                if (current.ArchiBaseLine == true) {
                                    current.Draw(drawingResource);
                                    if (drawingResource.Cancel) {
                                        break;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// DrawEntities に含まれている 出力する DrawEntity の総数を返します。
        /// </summary>
        public int GetExportTotalCount() {
            // Adds up the twelve category dictionaries, not the master one, so an entity filed in
            // two categories counts twice and one filed in none counts zero. This equals the
            // number of PerformStep calls a full Export makes. Example: one plain entity with fill
            // and text items plus one symbol gives 2 + 1 = 3.
            int result = behindExternalDictionary.Count + backImageDictionary.Count + fillDictionary.Count + gdiDictionary.Count + electricWireDictionary.Count + textDictionary.Count + symbolDictionary.Count + frontImageDictionary.Count + frontFillDictionary.Count + frontGdiDictionary.Count + frontTextDictionary.Count + markDictionary.Count;
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// DrawEntities に含まれている DrawEntity を描画を行います。
        /// </summary>
        /// <param name="exportResource">出力リソース</param>
        /// <param name="progress">プログレスバー</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Export(ExportResource exportResource, [MarshalAs(UnmanagedType.U1)] bool progress) {
            // Exports every category in Draw's layer order and returns true as soon as a progress
            // step asks to stop, and false once all categories are done. The Cancel flag is not
            // consulted here, and with progress false the export always runs to the end.
            if (behindExternalDictionary.Count > 0) {
                using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = behindExternalDictionary.Values.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        do {
                            // Behind-external entities are exported whole through the entity's
                            // Export.
                            enumerator.Current.Export(exportResource);
                            // With progress false, the short-circuit skips PerformStep entirely,
                            // so the progress bar is never touched.
                            if (progress && Application.ProgressBar.PerformStep()) {
                                GC.KeepAlive(this);
                                return true;
                            }
                        } while (enumerator.MoveNext());
                    }
                }
            }
            if (backImageDictionary.Count > 0) {
                using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = backImageDictionary.Values.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        do {
                            // Back images are exported with the flag set to false, the same value
                            // the drawing passes use for this category.
                            enumerator.Current.ExportImageItems(exportResource, false);
                            if (progress && Application.ProgressBar.PerformStep()) {
                                GC.KeepAlive(this);
                                return true;
                            }
                        } while (enumerator.MoveNext());
                    }
                }
            }
            if (fillDictionary.Count > 0) {
                // Margin clipping applies only when both EnableMarginClipBounds and
                // FirstMarginClip are set. Entities whose MarginClip is set are then exported
                // first, under a saved state with the margin bounds intersected into the clip, and
                // the rest afterwards with the state restored.
                if (exportResource.EnableMarginClipBounds && exportResource.FirstMarginClip) {
                    exportResource.Exporter.SaveState();
                    exportResource.Exporter.IntersectClip(exportResource.MarginClipBounds);
                    // MarginClipped is set on the shared exportResource for the clipped pass, so
                    // the fill exports receive a resource that shows the clip is active.
                    exportResource.MarginClipped = true;
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = fillDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                // Each fill entity is exported in exactly one of the two passes,
                                // so the progress count stays one per entity. Example: fills A
                                // (clipped), B (not clipped) and C (clipped) are exported as A, C,
                                // then B.
                                if (current.MarginClip) {
                                    current.ExportFillItems(exportResource);
                                    if (progress && Application.ProgressBar.PerformStep()) {
                                        GC.KeepAlive(this);
                                        return true;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                    // The flag is cleared before the state is restored, so the unclipped pass sees
                    // MarginClipped false and the original clip.
                    exportResource.MarginClipped = false;
                    exportResource.Exporter.RestoreState();
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = fillDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                // Second pass: only entities without MarginClip, exported with the
                                // restored clip.
                                if (current.MarginClip == false) {
                                    current.ExportFillItems(exportResource);
                                    if (progress && Application.ProgressBar.PerformStep()) {
                                        GC.KeepAlive(this);
                                        return true;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                } else {
                    // Without margin clipping, every fill is exported in a single pass in
                    // dictionary order.
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = fillDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.ExportFillItems(exportResource);
                                if (progress && Application.ProgressBar.PerformStep()) {
                                    GC.KeepAlive(this);
                                    return true;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (gdiDictionary.Count > 0) {
                // Plain GDI items get the same two-pass margin clip treatment as fills, with a
                // separate save and restore of the exporter state.
                if (exportResource.EnableMarginClipBounds && exportResource.FirstMarginClip) {
                    exportResource.Exporter.SaveState();
                    exportResource.Exporter.IntersectClip(exportResource.MarginClipBounds);
                    exportResource.MarginClipped = true;
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = gdiDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                // Clipped GDI items are exported first, under the intersected
                                // clip.
                                if (current.MarginClip) {
                                    current.ExportGdiItems(exportResource);
                                    if (progress && Application.ProgressBar.PerformStep()) {
                                        GC.KeepAlive(this);
                                        return true;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                    // The flag is cleared and the state restored before the unclipped GDI items.
                    exportResource.MarginClipped = false;
                    exportResource.Exporter.RestoreState();
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = gdiDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.MarginClip == false) {
                                    current.ExportGdiItems(exportResource);
                                    if (progress && Application.ProgressBar.PerformStep()) {
                                        GC.KeepAlive(this);
                                        return true;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                } else {
                    // Single pass over the GDI items when margin clipping does not apply.
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = gdiDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.ExportGdiItems(exportResource);
                                if (progress && Application.ProgressBar.PerformStep()) {
                                    GC.KeepAlive(this);
                                    return true;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (electricWireDictionary.Count > 0) {
                using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = electricWireDictionary.Values.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        do {
                            // Wires are exported whole and are not margin clipped.
                            enumerator.Current.Export(exportResource);
                            if (progress && Application.ProgressBar.PerformStep()) {
                                GC.KeepAlive(this);
                                return true;
                            }
                        } while (enumerator.MoveNext());
                    }
                }
            }
            if (textDictionary.Count > 0) {
                // Plain text also gets the two-pass margin clip treatment; plain fills, GDI items
                // and text are the only categories that do.
                if (exportResource.EnableMarginClipBounds && exportResource.FirstMarginClip) {
                    exportResource.Exporter.SaveState();
                    exportResource.Exporter.IntersectClip(exportResource.MarginClipBounds);
                    exportResource.MarginClipped = true;
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = textDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                // Clipped text entities are exported first.
                                if (current.MarginClip) {
                                    current.ExportTextItems(exportResource);
                                    if (progress && Application.ProgressBar.PerformStep()) {
                                        GC.KeepAlive(this);
                                        return true;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                    // The clip is restored before the remaining text entities.
                    exportResource.MarginClipped = false;
                    exportResource.Exporter.RestoreState();
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = textDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            DrawEntity current = null;
                            do {
                                current = enumerator.Current;
                                if (current.MarginClip == false) {
                                    current.ExportTextItems(exportResource);
                                    if (progress && Application.ProgressBar.PerformStep()) {
                                        GC.KeepAlive(this);
                                        return true;
                                    }
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                } else {
                    // Single pass over the text when margin clipping does not apply.
                    using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = textDictionary.Values.GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            do {
                                enumerator.Current.ExportTextItems(exportResource);
                                if (progress && Application.ProgressBar.PerformStep()) {
                                    GC.KeepAlive(this);
                                    return true;
                                }
                            } while (enumerator.MoveNext());
                        }
                    }
                }
            }
            if (symbolDictionary.Count > 0) {
                using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = symbolDictionary.Values.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        do {
                            // Symbols are exported whole, without margin clipping.
                            enumerator.Current.Export(exportResource);
                            if (progress && Application.ProgressBar.PerformStep()) {
                                GC.KeepAlive(this);
                                return true;
                            }
                        } while (enumerator.MoveNext());
                    }
                }
            }
            if (frontImageDictionary.Count > 0) {
                using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontImageDictionary.Values.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        do {
                            // Front images are exported with true.
                            enumerator.Current.ExportImageItems(exportResource, true);
                            if (progress && Application.ProgressBar.PerformStep()) {
                                GC.KeepAlive(this);
                                return true;
                            }
                        } while (enumerator.MoveNext());
                    }
                }
            }
            // The front categories are exported without any margin clip handling, in the same
            // order as Draw: front fills, front GDI items, then front text.
            if (frontFillDictionary.Count > 0) {
                using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontFillDictionary.Values.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        do {
                            enumerator.Current.ExportFillItems(exportResource);
                            if (progress && Application.ProgressBar.PerformStep()) {
                                GC.KeepAlive(this);
                                return true;
                            }
                        } while (enumerator.MoveNext());
                    }
                }
            }
            if (frontGdiDictionary.Count > 0) {
                using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontGdiDictionary.Values.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        do {
                            enumerator.Current.ExportGdiItems(exportResource);
                            if (progress && Application.ProgressBar.PerformStep()) {
                                GC.KeepAlive(this);
                                return true;
                            }
                        } while (enumerator.MoveNext());
                    }
                }
            }
            if (frontTextDictionary.Count > 0) {
                using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = frontTextDictionary.Values.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        do {
                            enumerator.Current.ExportTextItems(exportResource);
                            if (progress && Application.ProgressBar.PerformStep()) {
                                GC.KeepAlive(this);
                                return true;
                            }
                        } while (enumerator.MoveNext());
                    }
                }
            }
            // Marks are exported in the same three passes as Draw: ordinary marks, then deferred
            // fixed-color marks, then ArchiBaseLine marks. Every mark is exported once, so each
            // gets exactly one progress step.
            if (markDictionary.Count > 0) {
                List<DrawEntity> list = new List<DrawEntity>();
                using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = markDictionary.Values.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        DrawEntity current = null;
                        do {
                            current = enumerator.Current;
                            if (current.ArchiBaseLine == false) {
                                if (current.Entity.FixColor == 0) {
                                    current.ExportMarkItems(exportResource);
                                    if (progress && Application.ProgressBar.PerformStep()) {
                                        GC.KeepAlive(this);
                                        return true;
                                    }
                                } else {
                                    // Non-baseline marks with a nonzero FixColor are deferred to
                                    // the second pass.
                                    list.Add(current);
                                }
                            }
                        } while (enumerator.MoveNext());
                    }
                }
                // Deferred marks are exported in the order they were collected.
                using (List<DrawEntity>.Enumerator enumerator = list.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        do {
                            enumerator.Current.ExportMarkItems(exportResource);
                            if (progress && Application.ProgressBar.PerformStep()) {
                                GC.KeepAlive(this);
                                return true;
                            }
                        } while (enumerator.MoveNext());
                    }
                }
                // The last walk exports only ArchiBaseLine marks, so they come after all other
                // output.
                using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = markDictionary.Values.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        DrawEntity current = null;
                        do {
                            current = enumerator.Current;
                            if (current.ArchiBaseLine == true) {
                                current.ExportMarkItems(exportResource);
                                if (progress && Application.ProgressBar.PerformStep()) {
                                    GC.KeepAlive(this);
                                    return true;
                                }
                            }
                        } while (enumerator.MoveNext());
                    }
                }
            }

            // false means every category was exported without a stop request from the progress
            // bar.
            return false; // 完了
        }
        /// <summary>
        /// DrawEntities 全体をフィットする範囲を取得します。
        /// </summary>
        /// <param name="scale">スケール(0.0f - 1.0f)</param>
        /// <param name="range">範囲</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetFitRange(float scale, ref RectangleF range) {
            // Stays false until the first usable rectangle is found; the method returns this flag,
            // and range is left exactly as the caller passed it when no entity contributes.
            bool first = false;
            // A single scratch rectangle is reused for every entity; GetDrawRange fills it by
            // reference and it is copied into range only after the checks pass.
            RectangleF fitRange = new RectangleF();
            // Walks the master dictionary, so entities with no category and entities detached with
            // RemoveList are included in the fit.
            using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = dictionary.Values.GetEnumerator()) {
                if (enumerator.MoveNext()) {
                    DrawEntity current = null;
                    do {
                        current = enumerator.Current;
                        // Entities whose Entity has NotFit set are left out of the fit entirely.
                        if (current.Entity.NotFit == false) {
                            // A false result from GetDrawRange skips the entity silently; only a
                            // true result with bad numbers produces the debug message below.
                            if (current.GetDrawRange(scale, ref fitRange)) {
                                // A rectangle with NaN or infinity in X, Y, Width or Height is
                                // rejected, so a single bad range cannot spread into the union.
                                if ((!float.IsInfinity(fitRange.X)) &&
                                    (!float.IsNaN(fitRange.X)) &&
                                    (!float.IsInfinity(fitRange.Y)) &&
                                    (!float.IsNaN(fitRange.Y)) &&
                                    (!float.IsInfinity(fitRange.Width)) &&
                                    (!float.IsNaN(fitRange.Width)) &&
                                    (!float.IsInfinity(fitRange.Height)) &&
                                    (!float.IsNaN(fitRange.Height))) {
                                    if (first == false) {
                                        // The first usable rectangle replaces whatever range held
                                        // on entry, rather than being combined with it.
                                        range = fitRange;
                                        first = true;
                                    } else {
                                        // Later rectangles grow the result through
                                        // RectangleF.Union. Example: (0, 0, 10, 10) combined with
                                        // (20, 5, 5, 5) gives (0, 0, 25, 10).
                                        RectangleF temp = RectangleF.Union(range, fitRange);
                                        range = temp;
                                    }
                                } else {
                                    // The entity ID is included in the debug message, and the loop
                                    // continues with the next entity.
                                    Application.Message.Debug(string.Format("範囲が正常に求められないため、フィットできません。 EntityID = {0}", current.ID));
                                }
                            }
                        }
                    } while (enumerator.MoveNext());
                }
            }

            GC.KeepAlive(this);
            // true only if at least one rectangle was taken into range.
            return first;
        }
        /// <summary>
        /// DrawEntities 全体をフィットする範囲を取得します。（ビューポートバー専用）
        /// </summary>
        /// <param name="scale">スケール(0.0f - 1.0f)</param>
        /// <param name="range">範囲</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetFitRangeForViewportBar(float scale, ref RectangleF range) {
            // Same algorithm as GetFitRange, with one extra exclusion for the viewport bar.
            bool first = false;
            // The scratch rectangle is reused across entities, as in GetFitRange.
            RectangleF fitRange = new RectangleF();
            using (Dictionary<uint, DrawEntity>.ValueCollection.Enumerator enumerator = dictionary.Values.GetEnumerator()) {
                if (enumerator.MoveNext()) {
                    DrawEntity current = null;
                    do {
                        current = enumerator.Current;
                        // An entity must have both NotFit and NotFitForViewportBar clear to take
                        // part. So this range can be smaller than the one GetFitRange returns, but
                        // never larger.
                        if ((current.Entity.NotFit == false) && (current.Entity.NotFitForViewportBar == false)) {
                            if (current.GetDrawRange(scale, ref fitRange)) {
                                // The same NaN and infinity guard as GetFitRange, applied before
                                // the rectangle can reach the union.
                                if ((!float.IsInfinity(fitRange.X)) &&
                                    (!float.IsNaN(fitRange.X)) &&
                                    (!float.IsInfinity(fitRange.Y)) &&
                                    (!float.IsNaN(fitRange.Y)) &&
                                    (!float.IsInfinity(fitRange.Width)) &&
                                    (!float.IsNaN(fitRange.Width)) &&
                                    (!float.IsInfinity(fitRange.Height)) &&
                                    (!float.IsNaN(fitRange.Height))) {
                                    // The first valid rectangle replaces the incoming range, and
                                    // later ones are combined with it by union.
                                    if (first == false) {
                                        range = fitRange;
                                        first = true;
                                    } else {
                                        RectangleF temp = RectangleF.Union(range, fitRange);
                                        range = temp;
                                    }
                                } else {
                                    Application.Message.Debug(string.Format("範囲が正常に求められないため、フィットできません。 EntityID = {0}", current.ID));
                                }
                            }
                        }
                    } while (enumerator.MoveNext());
                }
            }

            GC.KeepAlive(this);
            // false means no entity qualified, and range is unchanged.
            return first;
        }
    }
}
