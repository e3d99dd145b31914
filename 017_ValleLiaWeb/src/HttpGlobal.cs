/*
 * Gives web code a single static call that delegates to BimXdClient.ProxyReset.
 */
using ValleLia.Web.BIMXD;

namespace ValleLia.Web
{
    public static class HttpGlobal
    {
        public static void ProxyReset() { BimXdClient.ProxyReset(); }
    }
}
