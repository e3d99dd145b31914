/*
 * Declares how an entity applies an on-axis dimension change, given as ModifyOnAxisArg, to its
 * machine parameters.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 軸上の寸法変更で機器のパラメータを変更するエンティティ
    /// </summary>
    public interface IMachineParamChange
    {
        void MachineParamChange(ModifyOnAxisArg arg);
    }
}
