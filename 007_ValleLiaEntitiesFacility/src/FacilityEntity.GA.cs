namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// FacilityEntity members that the container (Container*) calls.
    /// </summary>
    public abstract partial class FacilityEntity
    {
        /// <summary>
        /// 原点にする接続口の番号: 親側のノードに向く接続口1、枝側のノードに向く接続口2
        /// </summary>
        public enum OrignType
        {
            ParentOrign = 1,
            BranchOrign = 2,
        }
    }
}
