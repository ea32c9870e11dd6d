/*
 * Exercises the upload and reverse-geocoding helpers against an in-process HTTP listener rather
 * than real servers. Each test starts a Loopback on a free port. Its answer function picks the
 * status, extra headers and body from each request head. The test then calls a helper with a URL
 * aimed at the listener and checks both the returned value and the raw requests the listener
 * recorded. Geocoding URL and proxy keys reach the helpers only through an ini file in a
 * per-instance temp folder, which Dispose deletes with everything in it.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.WebApi;
using Xunit;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Tools.IniFile;

public sealed class NetworkTests : IDisposable
{
    /// <summary>
    /// A Guid per instance keeps tests apart, since xUnit builds a new instance for each test and
    /// the ini and upload files never collide.
    /// </summary>
    private readonly string _Dir = Path.Combine(Path.GetTempPath(), "NetworkTests_" + Guid.NewGuid().ToString("N"));

    public NetworkTests()
    {
        Directory.CreateDirectory(_Dir);
    }

    public void Dispose()
    {
        Directory.Delete(_Dir, true);
    }

    /// <summary>
    /// Every call rewrites the same common.ini, so a second call replaces the earlier settings
    /// before the next Proxy.Get reads them.
    /// </summary>
    private string Ini(string text)
    {
        string file = Path.Combine(_Dir, "common.ini");
        File.WriteAllText(file, text);
        return file;
    }

    private string TempFile(string name, string content)
    {
        string file = Path.Combine(_Dir, name);
        File.WriteAllText(file, content);
        return file;
    }

    [Fact]
    public void Upload_SendsFileAsImageField_AndReturnsTheReply()
    {
        using Loopback server = new(head => (200, "", "SUCCESS stored"));

        // The test expects a two-element result: the reply text first and a null exception second.
        object[] result = Upload.HttpUploadFile($"{server.Url}WaterCom/upload/upload.php", TempFile("m.wav", "RIFF-data"), "image", "audio/wav");

        Assert.Equal(new object[] { "SUCCESS stored", null }, result);
        (string head, string body) = Assert.Single(server.Requests);
        // The request line keeps the path given in the URL, so the helper must POST to exactly
        // that path.
        Assert.StartsWith("POST /WaterCom/upload/upload.php ", head);
        // The multipart body names the field after the third argument and carries the file name,
        // the given content type and the raw file bytes.
        Assert.Contains("name=image", body);
        Assert.Contains("filename=m.wav", body);
        Assert.Contains("Content-Type: audio/wav", body);
        Assert.Contains("RIFF-data", body);
    }

    [Fact]
    public void Upload_ReportsAFailedRequestAsItsException()
    {
        using Loopback server = new(head => (500, "", "SUCCESS"));

        // The body says SUCCESS but the status is 500, and the status decides: slot 0 is null and
        // slot 1 holds an exception whose message contains the status.
        object[] result = Upload.HttpUploadFile($"{server.Url}upload.php", TempFile("a.wav", "a"), "image", "audio/wav");

        Assert.Equal(2, result.Length);
        Assert.Null(result[0]);
        Assert.Contains("500", ((Exception)result[1]).Message);
    }

    [Fact]
    public void GeoCoding_ReadsName_FallsBackToDisplayName_AndGivesEmptyWhenUnreachable()
    {
        using Loopback server = new(head => (200, "", "{\"name\":\"\",\"display_name\":\"Main Street 1, Town\"}"));
        // Proxy.Get takes the geocoding URL from the MAPS section. Pointing it at the listener
        // routes the lookup there without any PROXY section.
        Proxy proxy = Proxy.Get(Ini($"[MAPS]\nGeoCodingUrl={server.Url}reverse\n"));
        LatLon latLon = new(48.137154m, 11.576124m);

        // With OPENSTREETMAP the test expects the raw JSON back, left for GetValueFromJson to pick
        // apart.
        string json = Internet.GetAddressFromGeoCoding(MAP_PROVIDER.OPENSTREETMAP, latLon, proxy);
        // The empty name stays empty here. Only the GOOGLE call below is expected to fall back to
        // display_name.
        Assert.Equal("", Internet.GetValueFromJson(json, "name"));
        Assert.Equal("Main Street 1, Town", Internet.GetValueFromJson(json, "display_name"));
        Assert.Equal("Nice Place", Internet.GetValueFromJson("{\"name\":\"Nice Place\"}", "name"));
        Assert.Equal("Main Street 1, Town", Internet.GetAddressFromGeoCoding(MAP_PROVIDER.GOOGLE, latLon, proxy));
        // The decimal coordinates go into the query with a dot and all their digits, e.g.
        // 48.137154m becomes lat=48.137154.
        Assert.Contains("lat=48.137154&lon=11.576124", server.Requests[0].Head);

        // Stopping the listener frees the port, so the next request to it is refused. The helper
        // is expected to return an empty string for that rather than throw.
        int closedPort = server.Port;
        server.Dispose();
        proxy = Proxy.Get(Ini($"[MAPS]\nGeoCodingUrl=http://127.0.0.1:{closedPort}/reverse\n"));
        Assert.Equal("", Internet.GetAddressFromGeoCoding(MAP_PROVIDER.OPENSTREETMAP, latLon, proxy));
    }

    [Theory]
    [InlineData("", "GET /reverse?", null)]
    [InlineData("User=u\nPwd=p", "GET /reverse?", "Authorization: Basic dTpw")]
    [InlineData("UseProxy=True\nHost=127.0.0.1\nPort={port}\nUser=u\nPwd=p", "GET http://geo.example/reverse?", "Proxy-Authorization: Basic dTpw")]
    public void GeoCoding_ProxyKindsReachTheRequest(string proxyKeys, string requestLine, string credentials)
    {
        // Only the third case goes through a proxy. There the listener plays the proxy, and the
        // request line carries the absolute geo.example URL instead of a path.
        bool viaProxy = proxyKeys.Contains("UseProxy");
        using Loopback server = new(head =>
            credentials == null || head.Contains(credentials) ? (200, "", "{\"display_name\":\"x\"}")
            : viaProxy ? (407, "Proxy-Authenticate: Basic realm=\"p\"\r\n", "")
            : (401, "WWW-Authenticate: Basic realm=\"s\"\r\n", ""));
        // The answer function sends 401 or 407 with a Basic challenge whenever the expected header
        // is absent, so the helper has to retry with credentials before it can read "x".
        string url = viaProxy ? "http://geo.example/" : server.Url;
        // {port} in the inline data becomes the listener's port, which makes the proxy Host:Port
        // point at the listener.
        Proxy proxy = Proxy.Get(Ini($"[MAPS]\nGeoCodingUrl={url}reverse\n[PROXY]\n{proxyKeys.Replace("{port}", server.Port.ToString())}\n"));

        Assert.Equal("x", Internet.GetAddressFromGeoCoding(MAP_PROVIDER.GOOGLE, new LatLon(1m, 2m), proxy));

        // The last request is the one that succeeded; a challenged exchange may record more than
        // one.
        string last = server.Requests[^1].Head;
        Assert.StartsWith(requestLine, last);
        // With no User/Pwd keys, neither Authorization nor Proxy-Authorization may appear.
        if (credentials == null) { Assert.DoesNotContain("Authorization", last); }
    }

    /// <summary>HTTP/1.1 listener on 127.0.0.1 with a free port; records each request, answers through the given function.</summary>
    private sealed class Loopback : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port; the constructor reads the chosen one back.
        /// </summary>
        private readonly TcpListener _Listener = new(IPAddress.Loopback, 0);
        private readonly Func<string, (int Status, string Headers, string Body)> _Answer;
        /// <summary>
        /// Filled by the background Serve task under a lock.
        /// </summary>
        public readonly List<(string Head, string Body)> Requests = new();

        public Loopback(Func<string, (int, string, string)> answer)
        {
            _Answer = answer;
            _Listener.Start();
            // LocalEndpoint holds the real port only after Start, so this must follow it.
            Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
            // Accept loop on the thread pool; it ends when Stop makes the pending accept fail.
            Task.Run(Serve);
        }

        public int Port { get; }

        public string Url => $"http://127.0.0.1:{Port}/";

        /// <summary>
        /// Stopping ends Serve's loop and frees the port for the refused-connection check.
        /// </summary>
        public void Dispose() => _Listener.Stop();

        private async Task Serve()
        {
            // One connection at a time: each request is read and answered with Connection: close,
            // and the client is disposed before the next accept.
            while (true)
            {
                using TcpClient client = await _Listener.AcceptTcpClientAsync();
                NetworkStream stream = client.GetStream();
                MemoryStream received = new();
                byte[] buffer = new byte[8192];
                int end;
                // Appends whatever arrived to received and returns false once the peer has closed,
                // signalled by a zero-byte read.
                async Task<bool> Read()
                {
                    int count = await stream.ReadAsync(buffer);
                    received.Write(buffer, 0, count);
                    return count > 0;
                }
                // Re-decodes all bytes after each read until the blank line ending the head
                // appears. Latin-1 maps each byte to one char, so the index is also a byte offset.
                while ((end = Encoding.Latin1.GetString(received.ToArray()).IndexOf("\r\n\r\n")) < 0 && await Read())
                {
                }
                // The peer closed before the head was complete, so the connection is dropped
                // unanswered.
                if (end < 0) { continue; }
                string head = Encoding.Latin1.GetString(received.ToArray(), 0, end);
                string lengthLine = head.Split("\r\n").FirstOrDefault(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
                // Substring(15) skips "Content-Length:" (15 characters), and int.Parse accepts the
                // leading space. A request without that header counts as having no body.
                int length = lengthLine == null ? 0 : int.Parse(lengthLine.Substring(15));
                // The body starts after the 4-byte blank line. For example, a head ending at 120
                // with length 30 needs 154 bytes in received.
                while (received.Length < end + 4 + length && await Read())
                {
                }
                // Recorded before the reply is sent, so once a helper call returns, its request is
                // already in Requests.
                lock (Requests) { Requests.Add((head, Encoding.UTF8.GetString(received.ToArray(), end + 4, length))); }
                (int status, string headers, string body) = _Answer(head);
                byte[] data = Encoding.UTF8.GetBytes(body);
                // Content-Length is the UTF-8 byte count. Extra headers must bring their own
                // trailing CRLF, as the 401/407 ones do, because only one more CRLF ends the head.
                await stream.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {status} X\r\nContent-Length: {data.Length}\r\nConnection: close\r\n{headers}\r\n"));
                await stream.WriteAsync(data);
            }
        }
    }
}
