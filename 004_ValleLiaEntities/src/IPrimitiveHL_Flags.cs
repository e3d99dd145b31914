/*
 * Contract that exposes a settable ushort flag word named PrimitiveHL_Flags.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// プリミティブの隠線フラグを持つエンティティ
    /// </summary>
    public interface IPrimitiveHL_Flags
    {
        ushort PrimitiveHL_Flags { get; set; }
    }
}
