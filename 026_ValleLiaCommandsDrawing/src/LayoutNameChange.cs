/*
 * Renames a drawing layout through a drop-down text box shown at a given screen point.
 * OnInitialize reads the layout ID and position from args and looks up the Layout, and the command
 * stops if the args are too short or no layout is found. OnStart opens the box with the current
 * name. EditEnd then checks the entry and, depending on the result, ends the command, reopens the
 * box, or renames the layout. The entity and location fields carry state from OnInitialize to
 * every reopened box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 図面レイアウト名の変更コマンド。
    /// </summary>
    public class LayoutNameChange : Command
    {
        Layout entity;
        System.Drawing.Point location;

        DropDownFormSingleLineTextBox form;

        /// <summary>
        /// 初期化
        /// </summary>
        public LayoutNameChange()
        {
            // Do nothing.
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();

            // Elements 1 to 3 are read below, so fewer than four elements stops the command; for
            // example {"x","5","100","200"} targets layout 5 at (100,200).
            if (args.Length < 4)
                return false;

            System.UInt32 id = StringConvert.ToUInt32(args[1]);
            location.X = StringConvert.ToInt32(args[2]);
            location.Y = StringConvert.ToInt32(args[3]);

            entity = FindEntity(id) as Layout;
            return (entity != null);
        }

        /// <summary>
        /// 実行。
        /// </summary>
        public override void OnStart()
        {
            form = new DropDownFormSingleLineTextBox();
            form.Text = entity.Name;
            form.Location = location;
            form.EditEnd += new EventHandler(EditEnd);
            form.Show(Application.MainForm);
        }

        /// <summary>
        /// 入力フォームから入力完了通知を受けた。
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">引数</param>
        void EditEnd(object sender, EventArgs e)
        {
            System.String s = form.Text;

            // An unchanged or empty name ends the command without touching the layout.
            if (entity.Name == s || System.String.IsNullOrEmpty(s))
            {
                CommandEnd();
                return;
            }

            // If the name is already in Layouts and the user answers No, execution falls through
            // and that name is still applied below.
            if (Layouts.Contains(s) &&
                Application.MessageBox.ShowInformationYesNo(
                    $"‘{s}’は既に使用されています。\n別の名前を入力しますか？", Name) == DialogResult.Yes)
            {
                // A new box is built with the old name and the same handler, so EditEnd runs again
                // on the next entry.
                form = new DropDownFormSingleLineTextBox();
                form.Text = entity.Name;
                form.Location = location;
                form.EditEnd += new EventHandler(EditEnd);
                form.Show(Application.MainForm);
                return;
            }

            // AdjustmentViewportName receives a map from layout ID to new name; when it returns
            // false, the box is reopened instead of renaming.
            var renames = new Dictionary<UInt32, String>();
            renames.Add(entity.ID, s);

            if (!AdjustmentViewportName(renames))
            {
                form = new DropDownFormSingleLineTextBox();
                form.Text = entity.Name;
                form.Location = location;
                form.EditEnd += new EventHandler(EditEnd);
                form.Show(Application.MainForm);
                return;
            }

            // The name is assigned only after every check passes, and then FlushUpdateEntities and
            // CommandEnd run in that order.
            entity.Name = s;
            FlushUpdateEntities();
            CommandEnd();
        }
    }
}
