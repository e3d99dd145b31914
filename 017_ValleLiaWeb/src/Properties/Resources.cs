namespace ValleLia.Web.Properties
{
    /// <summary>
    /// Messages of the web clients.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The request ran out of time before the service answered.
        /// </summary>
        internal static string HttpRequestTimeout => "サーバーとの通信がタイムアウトしました。";

        /// <summary>
        /// The file is locked by someone else.
        /// </summary>
        internal static string CloudErrorMessage02 => "ファイルは他のユーザーによってロックされています。";
    }
}
