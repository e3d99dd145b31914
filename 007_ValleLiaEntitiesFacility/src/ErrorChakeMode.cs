namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 経路作成時のエラーチェックの方法（CreateContainerArg.Error）
    /// </summary>
    public enum ErrorChakeMode
    {
        /// <summary>チェックなし</summary>
        Non = 0,
        /// <summary>チェックなし</summary>
        None = Non,
        /// <summary>端点のみ</summary>
        End = 1,
        /// <summary>既定の多方向</summary>
        DefaultMultiWay = 2,
        /// <summary>ダクトの警告ダイアログを出す</summary>
        DUCT_WARNING_DIALOG = 3,
        /// <summary>角</summary>
        CORNER = 4,
        /// <summary>利用者へのメッセージ</summary>
        UserMessage = 5,
        /// <summary>継手の交差（戻せなければ中止）</summary>
        CrossoverJoint = 6,
        /// <summary>経路の交差</summary>
        CrossoverRoute = 7,
        /// <summary>経路の交差（登り勾配は戻さない）</summary>
        CrossoverRoutePlus = 8,
    }
}
