/*
 * Holds links between folders: each PartsJointGroupItem has a sheet ID, a folder ID and a shape
 * type, and PartsJointGroup is a List of such items with no members of its own.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Databases
{
    /// <summary>
    /// フォルダ間データリンク情報
    /// </summary>
    public class PartsJointGroupItem
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PartsJointGroupItem()
        {
        }

        /// <summary>
        /// フォルダをフルネームを取得する
        /// </summary>
        public String FolderFullID
        {
            get
            {
                string key;
                // Joins the literal "GUID", SheetID and FolderID with backslashes. SheetID "S1"
                // and FolderID "F2" give "GUID\S1\F2", and a null field contributes an empty
                // segment.
                string midString = FolderID;

                // 連結して返す
                key = "GUID\\" + this.SheetID + "\\" + midString;

                // インスタンスが抹消されないようにする
                GC.KeepAlive(this);

                return key;
            }
        }

        /// <summary>
        /// 複製を行う
        /// </summary>
        public PartsJointGroupItem Clone()
        {
            // Copies all three string fields into a new item, so later assignments to either item
            // leave the other unchanged.
            PartsJointGroupItem newItem = new PartsJointGroupItem();
            newItem.SheetID = this.SheetID;
            newItem.FolderID = this.FolderID;
            newItem.ShapeType = this.ShapeType;
            return newItem;
        }


        /// <summary>
        /// 伏図GUID
        /// </summary>
        public string SheetID;

        /// <summary>
        /// フォルダID
        /// </summary>
        public string FolderID;

        /// <summary>
        /// 役物の場合の形ID
        /// </summary>
        public string ShapeType;

    }

    /// <summary>
    /// フォルダ間データリンク情報管理クラス
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class PartsJointGroup : List<PartsJointGroupItem>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PartsJointGroup()
        {
        }
    }
}
