namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 機器番号（MachineNumberLinked.MoveBasePoint）をずらして置く位置
    /// </summary>
    public enum MoveBasePointArg
    {
        /// <summary>元の位置の真上（左右は中央のまま）に、間隔ひとつ分ずらす</summary>
        CenterOnTop,
    }
}
