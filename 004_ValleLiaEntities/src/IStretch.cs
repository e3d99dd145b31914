/*
 * Contract with one void Stretch method that is driven by a StretchArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// ストレッチできるエンティティ
    /// </summary>
    public interface IStretch
    {
        void Stretch(StretchArg arg);
    }
}
