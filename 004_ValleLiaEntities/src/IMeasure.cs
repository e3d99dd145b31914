namespace ValleLia.Entities
{
    /// <summary>
    /// 寸法で変形できるエンティティ
    /// </summary>
    public interface IMeasure
    {
        /// <summary>
        /// 寸法引数により寸法操作を行う。変形したならば真
        /// </summary>
        bool MeasureMove(MeasureArg arg);
    }
}
