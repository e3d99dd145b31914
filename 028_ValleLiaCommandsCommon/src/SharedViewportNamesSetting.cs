/*
 * Edits the shared viewport names of the property target entities through a dialog with tri-state
 * items. OnStart gathers the targets and computes which names every enabled entity has (checked)
 * and which only some have (indeterminate). It then shows the dialog and applies the result.
 * Cancelling ends the command without changes. Each ISharedViewport entity then receives the
 * checked names plus the indeterminate names it already had, limited to the database's viewport
 * names and sorted in descending order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
    public class SharedViewportNamesSetting : Command
    {
        private DbEntities entities;

        public SharedViewportNamesSetting()
        {
        }
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            ReSelectOnEnd = true;
            return true;
        }
        public override void OnStart()
        {
            SharedViewportNamesSettingDialog lDialog;
            List<String> checkdValueList = null;
            List<String> indeterminatedValueList;
            entities = Document.GetPropertyTargetEntities();
            GetCurrentValue(out checkdValueList, out indeterminatedValueList);
            lDialog = new SharedViewportNamesSettingDialog();
            lDialog.SetItems(GetViewportNames(Database, false), checkdValueList, indeterminatedValueList);
            lDialog.Text = Name;
            if (Application.ModalDialog.Show(lDialog) != DialogResult.OK)
            {
                CommandEnd();
                return;
            }
            List<String> eventOccurrenceAfter = null;
            List<String> previousSelectedItemsAfter = null;
            lDialog.GetResult(ref eventOccurrenceAfter, ref previousSelectedItemsAfter);
            SetSharedViewportNames(eventOccurrenceAfter, previousSelectedItemsAfter);
        }
        /// <summary>
        /// index counts entities whose shared names are enabled, and dic counts how many times each
        /// name occurs across them. A name is checked when its count equals index. With three
        /// enabled entities, a name on all three is checked and a name on one is indeterminate.
        /// </summary>
        private void GetCurrentValue(out List<String> checkdValueList, out List<String> indeterminatedValueList)
        {
            int index = 0;
            checkdValueList = new List<String>();
            indeterminatedValueList = new List<String>();

            Dictionary<String, int> dic = new Dictionary<string,int>();
            foreach(DbEntity lEntity in entities)
            {
                if (!(lEntity is ISharedViewport)) continue;
                if (!Convert.ToBoolean(((ISharedViewport)lEntity).EnabledSharedViewportNames)) continue;
                index = index + 1;
                string[] targetList = ((ISharedViewport)lEntity).SharedViewportNames;
                for (int i = 0; i < targetList.Length; i += 1)
                {
                    string target = targetList[i];
                    if (dic.ContainsKey(target))
                    {
                        int count = dic[target];
                        count = count + 1;
                        dic[target] = count;
                    }
                    else
                    {
                        dic[target] = 1;
                    }
                }
            }
            foreach (String lValue in dic.Keys)
            {
                if (dic[lValue] == index)
                {
                    checkdValueList.Add(lValue);
                }
                else
                {
                    indeterminatedValueList.Add(lValue);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Rewrites each ISharedViewport entity's names from its previous names and the dialog
        /// result, then commits and ends.
        /// </summary>
        private void SetSharedViewportNames(List<String> checkedValueList, List<String> indeterminatedValueList)
        {
            foreach (DbEntity lEntity in entities)
            {
                if (!(lEntity is ISharedViewport)) continue;
                List<String> previousValueList = new List<string>();
                previousValueList.AddRange(((ISharedViewport)lEntity).SharedViewportNames);
                ((ISharedViewport)lEntity).SharedViewportNames = DeriveSharedViewportNames(previousValueList, checkedValueList, indeterminatedValueList).ToArray();
            }
            FlushUpdateEntities();
            CommandEnd();
        }
        /// <summary>
        /// Keeps checked names, and indeterminate names the entity already had, in viewport-list
        /// order. Names in neither list, or absent from the database, are dropped. Viewports V1,
        /// V2, V3 with checked V1, indeterminate V2 and previous V2, V3 give V1, V2.
        /// </summary>
        private List<string> DeriveSharedViewportNames(List<string> PreviousValue, List<String> checkedValue, List<String> indeterminatedValue)
        {
            List<string> viewportNames =  GetViewportNames(Database, false);
            List<String> newValue = new List<string>();
            foreach(String lValue in viewportNames)
            {
                if (checkedValue.Contains(lValue))
                {
                    newValue.Add(lValue);
                    continue;
                }
                if (indeterminatedValue.Contains(lValue))
                {
                    if (PreviousValue.Contains(lValue))
                    {
                        newValue.Add(lValue);
                        continue;
                    }
                }
            }
            // Sorting then reversing yields descending order, so V1, V2 becomes V2, V1.
            newValue.Sort();
            newValue.Reverse();
            GC.KeepAlive(this);
            return newValue;
        }

    }
}
