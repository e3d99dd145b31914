/*
 * Exposes only the key of the room a smoke exhaust machine belongs to.
 */
using ValleLia.Tools;

namespace ValleLia.Entities
{
    /// <summary>
    /// 排煙機
    /// </summary>
    public interface ISmokeExhaustMachine
    {
        EntityKey BelongRoomEntktyKey { get; }
    }
}
