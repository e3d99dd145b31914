/*
 * Replaces the layout order with an array of IDs parsed from args[1]. OnInitialize stops the
 * command when args has fewer than two entries or parsing yields null. OnStart finds the
 * LayoutOrder entity, assigns the array, flushes updates and ends the command.
 */
using System;
using ValleLia.Entities.Drawing;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 図面レイアウト順序更新コマンド。
    /// </summary>
    public class LayoutOrderUpdate : Command
    {
        UInt32[] oder;

        /// <summary>
        /// 初期化
        /// </summary>
        public LayoutOrderUpdate()
        {
            // Do nothing.
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="args">用途不明。</param>
        /// <param name="selectEntity">用途不明。</param>
        /// <returns>コマンド継続するなら <b>true</b>、継続しないなら <b>false</b></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();

            if (args.Length >= 2)
                oder = StringConvert.ToUInt32Array(args[1]);

            return (oder != null);
        }

        /// <summary>
        /// 実行。
        /// </summary>
        public override void OnStart()
        {
            var entity = FindEntity(typeof(LayoutOrder)) as LayoutOrder;
            
            // When no LayoutOrder entity exists, OnStart returns without calling CommandEnd.
            if (entity == null)
                return;

            entity.Order = oder;
            FlushUpdateEntities();
            CommandEnd();
        }
    }
}
