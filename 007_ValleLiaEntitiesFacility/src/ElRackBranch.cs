/*
 * Declares a branch entity that takes all of its shape, connection and parameter handling from
 * ElRackSplitter. Its only override is Clone, which builds a new ElRackBranch and copies this
 * one's state into it through Copy.
 */
using System;
using ValleLia.Databases;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// ラック・ダクトの分岐（Facility.ElRackBranch.RackBranch、DuctBranch）。
    /// 分岐の形状、接続、CEQ の取り込み（CEQElectric_SetParameter）は分岐ボックス（ElRackSplitter）と同じ。
    /// </summary>
    [Serializable]
    public class ElRackBranch : ElRackSplitter
    {
        /// <summary>
        /// Cloneを実装する
        /// </summary>
        /// <returns>コピーされたエンティティ</returns>
        public override DbEntity Clone()
        {
            ElRackBranch el = new ElRackBranch();
            el.Copy(this);

            return el;
        }
    }
}
