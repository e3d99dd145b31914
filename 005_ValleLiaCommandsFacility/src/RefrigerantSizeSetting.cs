namespace ValleLia.Commands.Facility
{
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;

    /// <summary>
    /// 2020.08.18 冷媒配管口径設定
    /// </summary>
    public class RefrigerantSizeSetting : FacilityCommand
    {
        /// <summary>
        /// 2020.08.13 コンストラクター
        /// </summary>
        public RefrigerantSizeSetting()
        {
        }

        /// <summary>
        /// 2020.08.13 初期化
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        /// <summary>
        /// 2020.08.13 冷媒配管口径設定
        /// </summary>
        public override void OnStart()
        {
            // 配管口径設定
            RefrigerantSizeSettingConfigure(Application.MainForm);

            // The command ends as soon as the settings call returns.
            CommandEnd();
        }
    }
}
