/*
 * Opens a loopback TcpListener on the first GetUrl or ReceiveAsync and keeps it until Dispose.
 * ReceiveAsync takes one connection at a time: it reads the request line, skips the headers and
 * answers with a minimal HTTP/1.1 response. It returns the decoded query of the first request that
 * has one. Cancelling stops the listener, which ends the pending accept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.OAuth
{
    /// <summary>
    /// Receives the browser's redirect after sign-in on a loopback address (RFC 8252). The port is
    /// chosen by the system (Dynamic), the first free of a few registered ports (Semidynamic), or
    /// always the first of them (Static).
    /// </summary>
    public sealed class OAuth2RedirectReceiver : IDisposable
    {
        public const int FirstPort = 16301;

        /// <summary>
        /// The registered ports run from 16301 through 16310, that is from FirstPort to FirstPort
        /// plus PortCount minus 1.
        /// </summary>
        public const int PortCount = 10;

        private readonly OAuth2RedirectPortType portType;
        private TcpListener listener;

        public OAuth2RedirectReceiver(OAuth2RedirectPortType portType)
        {
            this.portType = portType;
        }

        /// <summary>
        /// Starts listening and gives the redirect address, "http://127.0.0.1:PORT/".
        /// </summary>
        public Uri GetUrl()
        {
            if (listener == null)
            {
                // Later calls reuse the same listener, so the address stays the same until
                // Dispose.
                listener = Start();
            }
            // For Dynamic the port is read back from the bound endpoint, because port 0 lets the
            // system choose it.
            return new Uri($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/");
        }

        private TcpListener Start()
        {
            switch (portType)
            {
                case OAuth2RedirectPortType.Dynamic:
                    return Start(0);
                case OAuth2RedirectPortType.Static:
                    return Start(FirstPort);
                default:
                    // Ports 16301 to 16309 are tried, and a taken port's SocketException is
                    // swallowed; the last port is tried outside the loop, so its failure reaches
                    // the caller.
                    for (var port = FirstPort; port < FirstPort + PortCount - 1; port++)
                    {
                        try
                        {
                            return Start(port);
                        }
                        catch (SocketException)
                        {
                        }
                    }
                    return Start(FirstPort + PortCount - 1);
            }
        }

        private static TcpListener Start(int port)
        {
            var tcpListener = new TcpListener(IPAddress.Loopback, port);
            tcpListener.Start();
            return tcpListener;
        }

        /// <summary>
        /// Waits for the redirect that carries a query and gives its parameters. Requests without a
        /// query (such as the browser asking for an icon) are answered and passed over.
        /// </summary>
        public async Task<IDictionary<string, string>> ReceiveAsync(CancellationToken cancellationToken)
        {
            GetUrl();
            // Stopping the listener makes the pending accept fail, and that failure is then
            // reported as cancellation.
            using (cancellationToken.Register(() => listener.Stop()))
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
                    }
                    catch (Exception) when (cancellationToken.IsCancellationRequested)
                    {
                        throw new OperationCanceledException(cancellationToken);
                    }
                    using (client)
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var requestLine = await reader.ReadLineAsync().ConfigureAwait(false) ?? "";
                        string line;
                        // Header lines are read up to the blank line and dropped; a request body
                        // is never read.
                        while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync().ConfigureAwait(false)))
                        {
                        }
                        // "GET /?code=abc&state=x HTTP/1.1" gives the target "/?code=abc&state=x"
                        // and the query "code=abc&state=x".
                        var parts = requestLine.Split(' ');
                        var target = parts.Length >= 2 ? parts[1] : "";
                        var query = target.IndexOf('?') >= 0 ? target.Substring(target.IndexOf('?') + 1) : "";
                        var body = Encoding.UTF8.GetBytes(query.Length > 0
                            ? "<html><body>The sign-in has finished. You may close this window.</body></html>"
                            : "");
                        // Without a query the answer is a 404 with an empty body; Connection:
                        // close matches the single request read on each connection.
                        var header = Encoding.ASCII.GetBytes(
                            (query.Length > 0 ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") +
                            $"\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
                        await stream.WriteAsync(header, 0, header.Length).ConfigureAwait(false);
                        await stream.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
                        if (query.Length > 0)
                        {
                            // The response is written before returning, and the listener stays
                            // open until Dispose.
                            return ParseQuery(query);
                        }
                    }
                }
            }
        }

        private static IDictionary<string, string> ParseQuery(string query)
        {
            var parameters = new Dictionary<string, string>();
            foreach (var pair in query.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                var index = pair.IndexOf('=');
                // Plus becomes space before unescaping, so "a+b%2Bc" reads as "a b+c".
                var key = Uri.UnescapeDataString((index >= 0 ? pair.Substring(0, index) : pair).Replace('+', ' '));
                // A key without '=' gets an empty value, and a repeated key keeps its last value.
                var value = index >= 0 ? Uri.UnescapeDataString(pair.Substring(index + 1).Replace('+', ' ')) : "";
                parameters[key] = value;
            }
            return parameters;
        }

        public void Dispose()
        {
            // After Dispose, calling GetUrl again starts a new listener, possibly on a different
            // port.
            listener?.Stop();
            listener = null;
        }
    }
}
