/*
 * Opens or edits named hyperlinks on drawing entities. OnInitialize reads cmd and args to choose
 * between opening a link by name and editing. For editing, it resolves args into entityIDs, a map
 * from a document id to entity ids. OnStart opens the link, or edits the entities given in args,
 * or waits for a selection that OnEnter stores under key 0. HyperLinkEdit merges the links of all
 * listed entities into a dialog. If the dialog returns OK, it writes the result back to the key-0
 * entities only.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Forms;
using System.Collections.Specialized;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Common
{
    public class HyperLink : Command
    {
        private SelectEntity selectEntity;

        /// <summary>
        /// Maps a document id to entity ids. Key 0 holds the user's selection and is the only entry
        /// whose entities are written back.
        /// </summary>
        private Dictionary<uint, uint[]> entityIDs;

        /// <summary>
        /// True when cmd[3] is "Open"; OnStart then opens the link named openName instead of
        /// editing.
        /// </summary>
        private bool isOpen;

        private string openName;

        public HyperLink()
            : base()
        {
        }


        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            ObjectStart = selectEntity.Count > 0;
            this.selectEntity = selectEntity;

            // Both arrays must be long enough; otherwise isOpen stays false, openName is unset,
            // and the command edits.
            if (cmd.Length > 3 && args.Length > 1)
            {
                isOpen = cmd[3] == "Open";
                openName = args[1];
            }

            if (!isOpen)
            {
                entityIDs = new Dictionary<uint, uint[]>();
                // args from index 1 are read as pairs of a document id and an entity id list, and
                // a trailing unpaired item is skipped. Example: 5 args give the pairs (1,2) and
                // (3,4). A repeated document id replaces the earlier entry.
                for (int n = 1; n < (args.Length - 1); n += 2)
                {
                    UInt32Collection ids = new UInt32Collection();
                    uint did = StringConvert.ToUInt32(args[n]);
                    uint[] entids = StringConvert.ToUInt32Array(args[n + 1]);
                    for (int j = 0; j < entids.Length; j++)
                    {
                        uint eid = entids[j];
                        // Ids that do not resolve to an Entity are dropped.
                        if (FindEntity(did, eid) is Entity entity)
                        {
                            // For a module, the ids of its member entities come before the
                            // module's own id, which is added only if not already present.
                            if (entity.IsModule)
                            {
                                DbEntities ents = entity.GetModuleEntities();
                                if (ents != null)
                                {
                                    ids.AddRange(ents.GetIDs());
                                }
                            }
                            if (!ids.Contains(entity.ID))
                            {
                                ids.Add(entity.ID);
                            }
                        }
                    }
                    entityIDs[did] = ids.ToArray();
                }
            }
            return true;
        }


        public override void OnStart()
        {
            // Opening sets ReSelectOnEnd and ends at once. Ids taken from args open the dialog and
            // end; the dialog is read-only unless one of those document ids was 0. Otherwise the
            // user selects entities and presses Enter.
            if (isOpen)
            {
                HyperLinkOpen();
                ReSelectOnEnd = true;
                CommandEnd();
            }
            else if (entityIDs.Count > 0)
            {
                HyperLinkEdit();
                CommandEnd();
            }
            else
            {
                SelectItem = selectEntity;

                OperationMessage = "ハイパーリンクを設定する要素を選択してください";
            }
        }

        public override void OnEnd()
        {
        }


        public override void OnEnter()
        {
            if (selectEntity.Count > 0)
            {
                // The selection goes under key 0, which makes the dialog writable. Dictionary.Add
                // throws if key 0 already exists, so the map is cleared before the next round when
                // the command stays open.
                entityIDs.Add(0, selectEntity.GetEntityIDs().ToArray());
                HyperLinkEdit();
                if (ObjectStart)
                {
                    CommandEnd();
                }
                else
                {
                    entityIDs.Clear();
                    selectEntity.Clear();
                }
            }
            else
            {
                CommandEnd();
            }
        }


        public override void OnBack()
        {
            if (FlushCount > 0)
            {
                Undo();
            }
            else
            {
                CommandEnd();
            }
        }


        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }


        private void HyperLinkOpen()
        {
            // Only the first selected entity's links are searched. Nothing happens when it has
            // none or when no link is named openName.
            if (selectEntity != null && selectEntity.Count != 0)
            {
                HyperLinks hlset = selectEntity[0].Entity.GetHyperLinks();
                if (hlset != null)
                {
                    int index = hlset.Find(openName);
                    if (index >= 0)
                    {
                        ValleLia.Application.OpenHyperLink(hlset[index].Path);
                    }
                }
            }
        }


        /// <summary>
        /// Merges the links of every entity in entityIDs into one dialog, then applies the edited
        /// result to the key-0 entities.
        /// </summary>
        private void HyperLinkEdit()
        {
            // Phase one builds the dialog input. tags_hl will hold links common to all listed
            // entities, and reflistlist_hl the names found on only some of them.
            Dictionary<string, HyperLinkDialog.TagHyperLink> tags_hl = new Dictionary<string, HyperLinkDialog.TagHyperLink>();
            StringCollection reflistlist_hl = new StringCollection();
            bool first = false;

            foreach (uint did in entityIDs.Keys)
            {
                uint[] ids = entityIDs[did];
                for (int n = 0; n < ids.Length; n++)
                {
                    uint id = ids[n];
                    Entity entity = FindEntity(did, id) as Entity;
                    if (entity != null)
                    {
                        HyperLinks hls = entity.GetHyperLinks();
                        if (hls == null)
                        {
                            hls = new HyperLinks();
                        }

                        // The first entity found, in dictionary order, seeds tags_hl with its
                        // links, with RelativePath stored as 0 or 1.
                        if (!first)
                        {
                            first = true;
                            foreach (ValleLia.Tools.HyperLink wkhl in hls)
                            {
                                HyperLinkDialog.TagHyperLink th = new HyperLinkDialog.TagHyperLink();
                                th.Name = wkhl.Name;
                                th.Path = wkhl.Path;
                                th.RelativePath = wkhl.RelativePath == false ? 0 : 1;
                                tags_hl[wkhl.Name] = th;
                            }
                        } 
                        else
                        {
                            // Each later entity narrows tags_hl. Its names missing from tags_hl
                            // are noted as partial, and tag names it lacks are noted and removed.
                            // For a shared name, a different path sets the tag's Path to "" and a
                            // different flag sets RelativePath to 2. Example: A {x:p1, y:p2} and B
                            // {x:p3, z:p4} leave tags {x with Path ""} and partial names [z, y].
                            List<string> removelist_hl = new List<string>();
                            foreach (ValleLia.Tools.HyperLink wkhl in hls)
                            {
                                if (tags_hl.ContainsKey(wkhl.Name) == false && reflistlist_hl.Contains(wkhl.Name) == false)
                                {
                                    reflistlist_hl.Add(wkhl.Name);
                                }
                            }

                            foreach (string wkname in tags_hl.Keys)
                            {
                                HyperLinkDialog.TagHyperLink wkth = tags_hl[wkname];

                                if (hls.Contains(wkth.Name) == false)
                                {
                                    removelist_hl.Add(wkth.Name);
                                    if (reflistlist_hl.Contains(wkth.Name) == false)
                                    {
                                        reflistlist_hl.Add(wkth.Name);
                                    }
                                }
                                else
                                {
                                    int wki = hls.Find(wkname);
                                    string wkp = wkth.Path;

                                    if (hls[wki].Path != wkp)
                                    {
                                        wkth.Path = "";
                                    }
                                    if (hls[wki].RelativePath == false && wkth.RelativePath == 1 ||
                                        hls[wki].RelativePath == true && wkth.RelativePath == 0)
                                    {
                                        wkth.RelativePath = 2;
                                    }
                                }
                            }
                            // Removal waits until the loop ends because tags_hl cannot change
                            // while its keys are being enumerated.
                            foreach (string wksn in removelist_hl)
                            {
                                tags_hl.Remove(wksn);
                            }
                        }
                    }
                }
            }

            HyperLinkDialog dlg = new HyperLinkDialog();
            if (!string.IsNullOrEmpty(DocumentFileName))
            {
                dlg.BaseDirectory = StringConvert.MakeBasePath(DocumentFileName);
            }
            dlg.UsingNamesOne = reflistlist_hl;
            dlg.HyperLinks = tags_hl;

			// Only a key-0 entry allows changes; without one the dialog is for viewing and its
			// result is ignored.
			dlg.ReadOnly = !entityIDs.ContainsKey(0);


            if (ValleLia.Application.ModalDialog.Show(dlg) == System.Windows.Forms.DialogResult.OK && !dlg.ReadOnly)
            {
                Dictionary<string, HyperLinkDialog.TagHyperLink> tags = dlg.HyperLinks;
                List<HyperLinkDialog.TagHyperLink> new_tags = dlg.NewHyperLinks;

                bool ereq1 = false;
                bool eidkeep = false;


                // Phase two writes back only to the key-0 entities, which are looked up by id
                // alone.
                for (int n = 0; n < entityIDs[0].Length; n++)
                {
                    uint id = entityIDs[0][n];
                    if (FindEntity(id) is Entity entity)
                    {
                        HyperLinks hls = entity.GetHyperLinks();
                        if (hls != null)
                        {
                            // Links deleted in the dialog are removed first, so the lookups below
                            // only see the links that remain.
                            foreach (string n2 in dlg.RemoveHyperLinks)
                            {
                                int index = hls.Find(n2);
                                if(index != -1)
                                {
                                    hls.Remove(index);
                                }
                            }
                            List<string> nk = new List<string>();

                            // tags is keyed by each link's name before the dialog, and ttag.Name
                            // holds its possibly new name. isabsoparth is true for any
                            // RelativePath other than 0, including the mixed value 2.
                            foreach (string old_name in tags.Keys)
                            {
                                HyperLinkDialog.TagHyperLink ttag = tags[old_name];
                                bool isabsoparth = ttag.RelativePath == 0 ? false : true;
                                int i = hls.Find(old_name);
                                if (i != -1)
                                {
                                    string tname = ttag.Name;
                                    // Renaming onto a name this entity already uses. The old entry
                                    // is queued in nk and, unless the overwrite is declined, removed
                                    // after the loop. If the existing
                                    // target has the same path and flag, it is kept as is.
                                    if (hls[i].Name != tname)
                                    {
                                        int j = hls.Find(ttag.Name);
                                        if (j != -1)
                                        {
                                            nk.Add(hls[i].Name);

                                            string wkp = ttag.Path;
                                            if (hls[j].Path == wkp && hls[j].RelativePath == isabsoparth) continue;
                                            // Once eidkeep is set, the earlier answer in ereq1 is
                                            // reused for this conflict and all later ones, across
                                            // entities, without asking again.
                                            if (!eidkeep)
                                            {
                                                HyperLinkInformationDialog dlg2 = new HyperLinkInformationDialog(ttag.Name);
                                                ereq1 = ValleLia.Application.ModalDialog.Show(dlg2) == System.Windows.Forms.DialogResult.Yes ? true : false;
                                                eidkeep = dlg2.Eternal;
                                            }
                                            // Declined: the old entry keeps its name and gets none
                                            // of this tag's path changes. Accepted: the existing
                                            // target takes the tag's path and flag, then receives
                                            // the changes below, and the old entry is removed
                                            // after the loop.
                                            if (ereq1 == false)
                                            {
                                                nk.Remove(hls[i].Name);
                                                continue;
                                            }
                                            else
                                            {
                                                i = j;
                                                hls[j].Path = ttag.Path;
                                                hls[j].RelativePath = isabsoparth;
                                            }
                                        }
                                        hls[i].Name = ttag.Name;
                                    }
                                    if (ttag.PathChanged)
                                    {
                                        hls[i].Path = ttag.Path;
                                    }
                                    if (ttag.RelativePathChanged)
                                    {
                                        hls[i].RelativePath = isabsoparth;
                                    }
                                }
                            }
                            // Queued old names are removed only after the tag loop, so the indexes
                            // found inside it stay valid.
                            foreach (string n2 in nk)
                            {
                                int index = hls.Find(n2);
                                if(index != -1)
                                {
                                    hls.Remove(index);
                                }
                            }
                        }
                        else
                        {
                            hls = new HyperLinks();
                        }

                        // For links added in the dialog, a name the entity already has is
                        // overwritten only when its path or flag differs and the same overwrite
                        // question is answered Yes. Otherwise a new link is appended.
                        foreach (HyperLinkDialog.TagHyperLink ttag in dlg.NewHyperLinks)
                        {
                            bool isabsoparth = ttag.RelativePath == 0 ? false : true;
                            int i = hls.Find(ttag.Name);
                            if (i != -1)
                            {
                                string wkp = ttag.Path;
                                if (hls[i].Path != wkp || hls[i].RelativePath != isabsoparth)
                                {
                                    if (!eidkeep)
                                    {
                                        HyperLinkInformationDialog dlg2 = new HyperLinkInformationDialog(ttag.Name);
                                        ereq1 = ValleLia.Application.ModalDialog.Show(dlg2) == System.Windows.Forms.DialogResult.Yes ? true : false;
                                        eidkeep = dlg2.Eternal;
                                    }
                                    if (ereq1)
                                    {
                                        hls[i].Path = ttag.Path;
                                        hls[i].RelativePath = isabsoparth;
                                    }
                                }
                            }
                            else
                            {
                                ValleLia.Tools.HyperLink wkhl = new ValleLia.Tools.HyperLink();
                                wkhl.Name = ttag.Name;
                                wkhl.Path = ttag.Path;
                                wkhl.RelativePath = isabsoparth;
                                hls.Add(wkhl);
                            }
                        }

                        // Reorders the links. Names listed in dlg.NameOrder move to the front in
                        // that order, taken from hls, and the rest keep their relative order after
                        // them. Example: hls [a, b, c] with NameOrder [c, a] gives [c, a, b].
                        List<string> ref_list = new List<string>();
                        HyperLinks lhls = hls.Clone();

                        foreach (string namekey in dlg.NameOrder)
                        {
                            if (lhls.Contains(namekey))
                            {
                                ref_list.Add(namekey);
                                lhls.Remove(lhls.Find(namekey));
                            }
                        }
                        int pos = 0;
                        foreach (string wkk in ref_list)
                        {
                            lhls.Insert(pos, hls[hls.Find(wkk)]);
                            pos++;
                        }
                        entity.SetHyperLinks(lhls);
                        
                    }
                }

                // All changed key-0 entities are committed together in one flush, and only when
                // the dialog was accepted.
                FlushUpdateEntities();
            }
        }
    }
}
