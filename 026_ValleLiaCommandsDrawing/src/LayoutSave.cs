/*
 * Saves one layout by ID. OnInitialize resets id to 0, parses args[1] when it is present, and
 * stops the command if the ID is still 0. OnStart passes the ID to SaveLayout and ends the
 * command.
 */
using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
    public class LayoutSave : Command
    {
        UInt32 id;

        /// <summary>
        /// 初期化
        /// </summary>
        public LayoutSave()
        {
            // Do nothing.
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();
            // Resetting here keeps an ID from an earlier run from being reused when args[1] is
            // missing.
            id = 0;

            if (args.Length >= 2)
                id = StringConvert.ToUInt32(args[1]);

            return (id != 0);
        }

        /// <summary>
        /// 実行。
        /// </summary>
        public override void OnStart()
        {
            SaveLayout(id);
            CommandEnd();
        }
    }
}
