/*
 * Holds small numeric indices for connection ports, rectangle corners and export chains. Port1,
 * Start and None all equal 1, and Port2 and End equal 2. PortNumber is backed by short, so a cast
 * of it compares directly with the short constants.
 */
namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 直管などの両端の接続口番号
    /// </summary>
    public enum PortNumber : short
    {
        Port1 = 1,
        Port2 = 2,
    }

    /// <summary>
    /// 経路の始端・終端の接続口番号（チェーンアイテム番号）
    /// </summary>
    public static class PipeRoute
    {
        /// <summary>始端（接続口1）</summary>
        public const short None = 1;
        /// <summary>終端（接続口2）</summary>
        public const short End = 2;
    }

    /// <summary>
    /// 単線の接続口
    /// </summary>
    public static class ConnectPort
    {
        /// <summary>接続口番号（チェーンアイテム番号）</summary>
        public static class PortNo
        {
            public const short Start = 1;
            public const short End = 2;
        }
    }

    /// <summary>
    /// 矩形の角（Rectangle.get_Edge の番号）
    /// </summary>
    public static class RectEdge
    {
        public const int RightTop = 0;
        public const int LeftTop = 1;
        public const int LeftBottom = 2;
        public const int RightBottom = 3;
    }

    /// <summary>
    /// 継手のシステムエネルギー連携出力での端末（GetCEQExportChains の添字）
    /// </summary>
    internal enum Chains
    {
        /// <summary>
        /// PortD and PortG share the value 1, so they compare equal and a value of 1 cannot tell
        /// them apart. PortH to PortJ follow as 2 to 4.
        /// </summary>
        PortD = 1,
        PortG = 1,
        PortH = 2,
        PortI = 3,
        PortJ = 4,
    }
}
