/*
 * Contract with two methods. One gathers DbEntities for a MoveArg from a viewport and the sleeve
 * entities already found. The other moves a given DbEntities set by a MoveArg.
 */
using ValleLia.Drawing;
using ValleLia.Databases;

namespace ValleLia.Entities
{
    /// <summary>
    /// 収めたエンティティとともに移動するエンティティ
    /// </summary>
    public interface IContainerMove
    {
        DbEntities GetContainerMoveEntities(MoveArg arg, Viewport viewport, DbEntities findSleeveEntities);
        void ContainerMove(MoveArg arg, DbEntities moveEntities);
    }
}
