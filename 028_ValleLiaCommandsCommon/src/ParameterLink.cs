/*
 * Lets the user link a parameter of one entity to a parameter of another, storing the link on both
 * entities so that each end points back at the other. With three command words the command runs
 * interactively: the first selected entity becomes the source, a panel lists its linkable
 * parameters grouped by category, and the panel's add, change and delete buttons drive picking a
 * target entity, choosing its parameter in a dialog and rewriting the links. With a fourth word it
 * runs once in OnStart on the whole selection, either clearing links or linking point parameters
 * at the same position, and then ends. Each path that changes links calls FlushUpdateEntities
 * afterwards.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Common
{
    public class ParameterLink : Command
    {
        /// <summary>
        /// Panel showing the source entity's parameter grid; it exists only in interactive mode.
        /// </summary>
        private ParameterLinkPanel panel;
        /// <summary>
        /// Receives the entity the user picks as a link target in interactive mode; in batch mode
        /// it is the command's own selection.
        /// </summary>
        private SelectEntity selectLinkEntity;

        private DbEntity selectDbEntity;
        /// <summary>
        /// Parameters listed for the source entity, in panel order; the handlers index it with the
        /// row number they receive.
        /// </summary>
        private PropertyInfo[] selectInfos;
        /// <summary>
        /// Row whose parameter is currently being linked, changed or deleted; it is also passed to
        /// the panel when the grid is rebuilt.
        /// </summary>
        private int rowIndex;
        /// <summary>
        /// Null in interactive mode; in batch mode it holds the fourth command word, which OnStart
        /// compares against "Delete" and "Auto".
        /// </summary>
        private string commandType;

        public ParameterLink()
        {
        }

        /// <summary>
        /// Rebuilds the grid from three parallel lists: a header flag, the row caption and the link
        /// text. A category header row is added whenever a parameter's category differs from the
        /// previous one, so categories that are not adjacent get repeated headers. selectInfos is
        /// reloaded so the grid reflects the entity's current parameter list.
        /// </summary>
        private void DataGridInit()
        {
            List<bool> ms = new List<bool>();
            StringCollection stringCollection2 = new StringCollection();
            StringCollection columnNames = new StringCollection();

            StringCollection pms = selectDbEntity.GetLinkageParameterNamesOfParameterLink();
            selectInfos = Application.PropertyInfos.GetInfos(selectDbEntity.GetParameterNamesOfParameterLink(), false);

            string text = null;
            foreach (PropertyInfo pi in selectInfos)
            {
                if (text != pi.Category)
                {
                    text = pi.Category;
                    ms.Add(true);
                    stringCollection2.Add(pi.Category);
                    columnNames.Add("");
                }

                ms.Add(false);
                stringCollection2.Add(pi.Name);
                LinkageItem linkageItem = null;
                // A linkage is looked up only for parameters that the entity reports among its
                // linked parameter names.
                foreach (string parameterID in pms)
                {
                    if (parameterID == pi.ID)
                    {
                        linkageItem = selectDbEntity.GetLinkageItemOfParameterLink(parameterID);
                        break;
                    }
                }
                if (linkageItem != null)
                {
                    DbEntity dbEntity = FindEntity(linkageItem.ID);
                    string parameter = linkageItem.Parameter1;
                    string name = Application.PropertyInfos.Infos[parameter].Name;
                    string separator2 = " : ";
                    // A linked row shows the partner's name and parameter, for example "Wall1 :
                    // Height"; the text stays empty if the partner entity can no longer be found.
                    columnNames.Add(dbEntity != null ? dbEntity.EntityName + separator2 + name : "");
                }
                else
                    columnNames.Add("");
            }

            panel.DataGridInit(rowIndex, ms, stringCollection2, columnNames);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shows the dialog only when the picked entity differs from the source, so a parameter
        /// cannot be linked to another parameter on the same entity. Whether or not a link was
        /// made, the pending pick is cancelled and the grid rebuilt.
        /// </summary>
        private void SelectParameterLink(DbEntity dbEntity1, PropertyInfo info1)
        {
            OperationMessage = "リンク先のパラメータを指定します";
            if (selectDbEntity.ID != dbEntity1.ID)
            {
                ParameterLinkDialog parameterLinkDialog = new ParameterLinkDialog();
                parameterLinkDialog.dbEntity = dbEntity1;
                parameterLinkDialog.info = info1;
                if (Application.ModalDialog.Show(parameterLinkDialog) == DialogResult.OK)
                {
                    // The source side is always the current row; the target side is whatever
                    // entity and parameter the user left in the dialog.
                    ParameterLinkConnect(selectDbEntity, selectInfos[rowIndex], parameterLinkDialog.dbEntity, parameterLinkDialog.info);
                    FlushUpdateEntities();
                }
            }

            selectLinkEntity.Clear();
            SelectItem = null;
            DataGridInit();
            OperationMessage = "リンク元のパラメータを指定します";
        }

        /// <summary>
        /// Clears any existing link on both parameters before adding the new pair, which keeps each
        /// parameter linked to at most one partner and keeps both directions in step.
        /// </summary>
        private void ParameterLinkConnect(DbEntity dbEntity0, PropertyInfo info0, DbEntity dbEntity1, PropertyInfo info1)
        {
            ParameterLinkDelete(dbEntity0, info0.ID);
            ParameterLinkDelete(dbEntity1, info1.ID);

            dbEntity0.AddLinkageItemOfParameterLink(info0.ID, dbEntity1, info1.ID);
            dbEntity1.AddLinkageItemOfParameterLink(info1.ID, dbEntity0, info0.ID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removes the partner's back-reference first, using the partner's parameter id stored in
        /// the linkage, then the entity's own entry. If the partner cannot be found, only the
        /// entity's own entry is removed.
        /// </summary>
        private void ParameterLinkDelete(DbEntity dbEntity, string id)
        {
            LinkageItem linkageItemOfParameterLink = dbEntity.GetLinkageItemOfParameterLink(id);
            if (linkageItemOfParameterLink != null)
            {
                DbEntity dbEntity2 = FindEntity(linkageItemOfParameterLink.ID);
                if (dbEntity2 != null)
                    dbEntity2.DeleteLinkageItemOfParameterLink(linkageItemOfParameterLink.Parameter1);
            }
            
            dbEntity.DeleteLinkageItemOfParameterLink(id);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Starts a target pick for the clicked row. The sender must be a boxed int row index.
        /// Setting SelectItem routes the next picked entity into selectLinkEntity, which
        /// OnSelectChangedEntity then reads.
        /// </summary>
        public void AddButtonClicked(Object sender, EventArgs e)
        {
            OperationMessage = "リンク先の要素を指定します";
            rowIndex = (int)sender;
            SelectItem = selectLinkEntity;
            selectLinkEntity.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reopens the dialog seeded with the row's current partner and parameter; rows without a
        /// link, or whose partner is gone, are ignored.
        /// </summary>
        public void ChangeButtonClicked(Object sender, EventArgs e)
        {
             int clickedRow = (int)sender;
             rowIndex = clickedRow;
             PropertyInfo propertyInfo = selectInfos[clickedRow];
             LinkageItem linkageItemOfParameterLink = selectDbEntity.GetLinkageItemOfParameterLink(propertyInfo.ID);
             if (linkageItemOfParameterLink != null)
             {
                 DbEntity dbEntity = FindEntity(linkageItemOfParameterLink.ID);
                 if (dbEntity != null)
                 {
                     string parameter1 = linkageItemOfParameterLink.Parameter1;
                     PropertyInfo info1 = Application.PropertyInfos.Infos[parameter1];
                     SelectParameterLink(dbEntity, info1);
                 }
             }
        }

        /// <summary>
        /// Cancels any pending pick, removes the row's link on both ends, saves, and refreshes the
        /// grid.
        /// </summary>
        public void DeleteButtonClicked(Object sender, EventArgs e)
        {
            SelectItem = null;

            int clickedRow = (int)sender;
            rowIndex = clickedRow;
            ParameterLinkDelete(selectDbEntity, selectInfos[clickedRow].ID);
            FlushUpdateEntities();

            DataGridInit();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // An empty selection refuses to start the command.
            if (selectEntity.Count <= 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            int count = cmd.Length;
            if (count != 3)
            {
                // Any other word count leaves everything unset and still returns true.
                if (count == 4)
                {
                    selectLinkEntity = selectEntity;
                    commandType = cmd[3];
                }
            }
            else
            {
                selectLinkEntity = new SelectEntity();
                selectDbEntity = selectEntity[0].Entity;
                // The source is taken from the selection and the selection is then emptied, so
                // later picks only ever hold target entities.
                selectEntity.Clear();

                panel = new ParameterLinkPanel();
                AddPanel(panel);
                panel.ClickAdd += AddButtonClicked;
                panel.ClickChange += ChangeButtonClicked;
                panel.ClickDelete += DeleteButtonClicked;

                DbEntity dbEntity1 = selectDbEntity;
                selectInfos = Application.PropertyInfos.GetInfos(dbEntity1.GetParameterNamesOfParameterLink(), false);
                DataGridInit();
            }
            return true;
        }

        public override void OnStart()
        {
            OperationMessage = "リンク元のパラメータを指定します";
            // Interactive mode stays open and waits for panel clicks; only batch mode continues
            // past here.
            if (commandType == null)
                return;

            if (commandType == "Delete")
            {
                for (int i = 0; i < selectLinkEntity.Count; i++)
                    selectLinkEntity[i].Entity.ClearLinkageItemOfParameterLink();
            }
            else if (commandType == "Auto")
            {
                // Keys are "entityId:parameterId" for parameters already used as a link target. A
                // used parameter is not linked again and is skipped when its own entity's turn as
                // a source comes.
                Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
                for (int j = 0; j < selectLinkEntity.Count; j++)
                {
                    DbEntity dbEntity0 = selectLinkEntity[j].Entity;
                    PropertyInfo[] infos0 = Application.PropertyInfos.GetInfos(dbEntity0.GetParameterNamesOfParameterLink(), false);
                    foreach (PropertyInfo info0 in infos0)
                    {
                        if (info0.CellType != PropertyCellType.Point)
                            continue;
                        if (dictionary.ContainsKey(dbEntity0.ID + ":" + info0.ID))
                            continue;

                        string parameter = null;
                        if (!dbEntity0.GetParameter(info0.ParameterName, ref parameter))
                            continue;

                        // The point is parsed before the inner loop, so reusing parameter as the
                        // GetParameter buffer there does not change it.
                        Point point1 = Point.Parse(parameter);
                        // Only later entities are tried, and the first matching one wins. For
                        // example, if A.p, B.q and C.r all sit at (0,0), A.p links to B.q, B.q is
                        // then skipped, and C.r stays unlinked.
                        for (int otherIndex = j + 1; otherIndex < selectLinkEntity.Count; otherIndex++)
                        {
                            DbEntity dbEntity1 = selectLinkEntity[otherIndex].Entity;
                            PropertyInfo[] infos1 = Application.PropertyInfos.GetInfos(dbEntity1.GetParameterNamesOfParameterLink(), false);
                            PropertyInfo match = null;
                            foreach (PropertyInfo info1 in infos1)
                            {
                                if (info1.CellType == PropertyCellType.Point
                                    && dbEntity1.GetParameter(info1.ParameterName, ref parameter)
                                    && point1.IsNear(Point.Parse(parameter), 1E-05)
                                    && !dictionary.ContainsKey(dbEntity1.ID + ":" + info1.ID))
                                {
                                    match = info1;
                                    break;
                                }
                            }

                            if (match != null)
                            {
                                ParameterLinkConnect(dbEntity0, info0, dbEntity1, match);
                                dictionary.Add(dbEntity1.ID + ":" + match.ID, true);
                                break;
                            }
                        }
                    }
                }
            }

            // Reached for any non-null command word, including unrecognised ones, which end the
            // command without changing links.
            FlushUpdateEntities();
            selectLinkEntity.Clear();
            CommandEnd();
        }

        public override void OnEnd()
        {
            selectLinkEntity.Clear();
            GC.KeepAlive(this);
        }

        public override void OnModeChanged()
        {
            SelectItem = null;
            selectLinkEntity.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Takes only the first picked entity as the target for the row stored in rowIndex; the
        /// selection is cleared afterwards so the next change starts empty.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            if (0 < selectLinkEntity.Count)
            {
                DbEntity dbEntity = selectLinkEntity[0].Entity;
                SelectParameterLink(dbEntity, selectInfos[rowIndex]);
            }
            selectLinkEntity.Clear();
            GC.KeepAlive(this);
        }
    }
}
