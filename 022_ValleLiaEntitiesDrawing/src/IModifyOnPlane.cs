/*
 * Contract for entities that can be reshaped on a plane.
 */
namespace ValleLia.Entities {
    /// <summary>
    /// 平面上で変形するエンティティ
    /// </summary>
    public interface IModifyOnPlane {
        void ModifyOnPlane(ModifyOnPlaneArg arg);
    }
}
