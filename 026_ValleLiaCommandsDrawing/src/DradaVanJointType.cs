/*
 * Three joint kinds, with the default values 0, 1 and 2 in declaration order.
 */
namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 冷媒系統の継手の種類 (DradaVanTreeNode.GetJointInfos)
    /// </summary>
    public enum DradaVanJointType
    {
        Separator,
        Controller,
        Header,
    }
}
