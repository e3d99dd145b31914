/*
 * Reloads external property values for an external drawing and applies the updated entities.
 * OnInitialize allows the command only when the current database is external, and OnStart then
 * loads, flushes and ends in that order.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    ///  外部部品の外部特性値を更新するコマンドのクラスを表します。
    /// </summary>
    public class UpdateExternalPropertyForExternal : Command
    {
        #region constructors

        /// <summary>
        ///  外部部品の外部特性値を更新するコマンドのクラスの構築子です。
        /// </summary>
        public UpdateExternalPropertyForExternal() :
            base()
        {
        }

        #endregion

        #region methods

        /// <summary>
        ///  コマンドの初期化処理を実行します。
        /// </summary>
        /// <param name="cmd">コマンド文字配列</param>
        /// <param name="args">引数配列</param>
        /// <param name="selectEntity">選択中の部品のインスタンスのポインタ</param>
        /// <returns>外部図面の場合のみ実行します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The result depends only on whether the current database is external; for any other
            // drawing false is returned.
            bool Flag = Database.IsExternal;
            // Keeps this command reachable until Database has been read.
            GC.KeepAlive(this);
            return Flag;
        }

        /// <summary>
        ///  命令を開始します。
        /// </summary>
        public override void OnStart()
        {
            //  外部特性値を読み込みます。
            LoadExternalProperty(true);

            //  更新した要素を反映します。
            FlushUpdateEntities();

            //  コマンド成功で終了します。
            CommandEnd();
        }

        #endregion
    }
}
