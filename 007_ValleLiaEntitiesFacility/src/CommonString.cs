namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 共通のパラメータ名
    /// </summary>
    public static class CommonString
    {
        /// <summary>流れの出口点のパラメータ名</summary>
        public const string PropertyNameFlowOutPoint = "FlowOutPoint";

        /// <summary>流れの入口点のパラメータ名</summary>
        public const string PropertyNameFlowInPoint = "FlowInPoint";
    }
}
