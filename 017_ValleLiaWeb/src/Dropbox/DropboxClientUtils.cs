/*
 * Recognizes shared links: an absolute https URI passes only if its host is exactly dropbox.com
 * and its path starts with /scl/.
 */
using System;

namespace ValleLia.Web.Dropbox;

public partial class DropboxClient
{
    public static bool IsSharedLink(Uri url)
    {
        if (!url.IsAbsoluteUri)
        {
            return false;
        }
        if (url.Scheme != "https")
        {
            return false;
        }
        if (url.Host != "dropbox.com")
        {
            return false;
        }
        return url.AbsolutePath.StartsWith("/scl/");
    }
}
