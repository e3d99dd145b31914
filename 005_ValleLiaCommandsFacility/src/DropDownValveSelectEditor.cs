/*
 * Edits a valve part reference in a grid cell by opening a parts folder picker built on the
 * database's cached parts sheets. The current value decides the tree root: values under the
 * volume-damper folder of the duct parts tree use that folder as the root, and all other values
 * use the valve folder of the piping parts tree. The picker opens expanded to the current value.
 * Pressing OK returns the chosen folder's full ID, and cancelling returns the value unchanged.
 */
using ValleLia.Forms;
using System;
using System.Windows.Forms;
using Drawing = System.Drawing;

using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Commands.Fabricate;
using ValleLia.Entities.General;
using System.Collections.Generic;

namespace ValleLia.Commands.Facility
{
    public class DropDownValveSelectEditor : ValueEditor,ISetDatabase
    {
        private Database database = null;

        public virtual  void SetDatabase(Database database)
        {
            this.database = database;
        }

        public override string ValueToDisplayText(string value)
        {
            return value;
        }

        public override bool IsDialog
        {
            get { return true; }
        }

        /// <summary>
        /// SetDatabase must have run first, because the dialog is built from
        /// database.CachePartsSheets.
        /// </summary>
        public override string ShowDialog(Control owner, System.Drawing.Rectangle cellBounds, string value)
        {
            //ダクト[部材]\換気用配管部材\ダクトE管継手\ボリュームダンパー
            PartsSubSetAssemblyFileDialog dlg = new PartsSubSetAssemblyFileDialog(database.CachePartsSheets);
            //言語コンボボックスを非表示にする
            dlg.DisplayLanguageComboBox(false);

            List<string>[] lictExceptFolders;
            if (!string.IsNullOrEmpty(value) && value.StartsWith("ダクト[部材]\\換気用配管部材\\ダクトE管継手\\ボリュームダンパー"))
            {
                //要素なしの配列
                lictExceptFolders = new List<string>[0];
                dlg.SetRootNodes(@"ダクト[部材]\換気用配管部材\ダクトE管継手\ボリュームダンパー", 0, lictExceptFolders);
            }
            else
            {
                lictExceptFolders = new List<string>[0];
                dlg.SetRootNodes(@"配管[部材]\弁類", 0,lictExceptFolders);
            }
            dlg.Expand(value);

            if (ModalDialog.Show(dlg) == DialogResult.OK)
            {
                return dlg.FolderFullID;
            }
            return value;
        }
    }
}
