/*
 * Creates one PartsSheets for the distribution parts on the first read of Parts, and hands that
 * same instance to every later caller.
 */
using ValleLia.Databases;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 配布データの設定
    /// </summary>
    public static class DistributionSettings
    {
        private static PartsSheets parts;

        /// <summary>
        /// 配布部品のシート。シートは使う時に読まれるので、一つを共有する。
        /// </summary>
        public static PartsSheets Parts
        {
            get
            {
                if (parts == null)
                {
                    parts = new PartsSheets();
                }
                return parts;
            }
        }
    }
}
