// Stand-in for the game's HTTP servers: the patch CDN (static files from --root), the account
// service, the bug-report upload and the recharge callback. A small HTTP/1.1 server over
// TcpListener, since runs reach it as a proxy (http_proxy) and it must take absolute-form
// request lines such as "GET http://passport.example/user/login?... HTTP/1.1"; the host is
// ignored and the path picks the service. An https host is reached by CONNECT: the tunnel speaks
// TLS with a certificate for that host from the stand-in's own CA (SaveCa writes it for the game
// to trust through SSL_CERT_FILE).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public class HttpServer
{
    public const string BUG_REPORT_FILE = "bugreports.log";
    const string RECHARGE_PATH = "/proxy_v2_recharge";
    const string ACCOUNT_PATH = "/user/";

    static readonly X509Certificate2 ca = CreateCa();
    static readonly Dictionary<string, X509Certificate2> hostCertificates = new Dictionary<string, X509Certificate2>();

    readonly string root;
    readonly AccountService accounts;
    readonly object bugReportLock = new object();

    public HttpServer(string root, AccountService accounts)
    {
        this.root = root;
        this.accounts = accounts;
    }

    public void Run(TcpListener listener)
    {
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                // A thread of its own: a kept-alive connection blocks while it waits.
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        });
    }

    void Serve(TcpClient client)
    {
        try
        {
            using (client)
            using (Stream stream = new BufferedStream(client.GetStream()))
            {
                while (ServeOne(stream))
                {
                }
            }
        }
        catch (IOException)
        {
        }
        catch (SocketException)
        {
        }
        catch (AuthenticationException)
        {
        }
    }

    /// <summary>Writes the CA's certificate (PEM) that signs the https hosts' certificates.</summary>
    public static void SaveCa(string file)
    {
        File.WriteAllText(file, ca.ExportCertificatePem());
    }

    static X509Certificate2 CreateCa()
    {
        CertificateRequest request = new CertificateRequest("CN=Game servers stand-in CA", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
        return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10));
    }

    static X509Certificate2 CertificateFor(string host)
    {
        lock (hostCertificates)
        {
            X509Certificate2 certificate;
            if (!hostCertificates.TryGetValue(host, out certificate))
            {
                RSA key = RSA.Create(2048);
                CertificateRequest request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
                names.AddDnsName(host);
                request.CertificateExtensions.Add(names.Build());
                certificate = request.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), Guid.NewGuid().ToByteArray()).CopyWithPrivateKey(key);
                hostCertificates[host] = certificate;
            }
            return certificate;
        }
    }

    /// <summary>
    /// Reads one request and answers it; false when the connection is to be closed.
    /// </summary>
    bool ServeOne(Stream stream)
    {
        string requestLine = ReadLine(stream);
        if (string.IsNullOrEmpty(requestLine))
        {
            return false;
        }
        string[] parts = requestLine.Split(' ');
        if (parts.Length != 3)
        {
            Respond(stream, 400, "text/plain", Encoding.UTF8.GetBytes("bad request"), false, false);
            return false;
        }
        string method = parts[0].ToUpperInvariant();
        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        string line;
        while (!string.IsNullOrEmpty(line = ReadLine(stream)))
        {
            int colon = line.IndexOf(':');
            if (colon > 0)
            {
                headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
        }
        bool keepAlive = parts[2] == "HTTP/1.1" && !HeaderHas(headers, "Connection", "close") && !HeaderHas(headers, "Proxy-Connection", "close");

        if (method == "CONNECT")
        {
            byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
            stream.Write(established, 0, established.Length);
            stream.Flush();
            using (SslStream tls = new SslStream(stream))
            {
                tls.AuthenticateAsServer(CertificateFor(parts[1].Split(':')[0]));
                while (ServeOne(tls))
                {
                }
            }
            return false;
        }

        if (HeaderHas(headers, "Expect", "100-continue"))
        {
            byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
            stream.Write(cont, 0, cont.Length);
            stream.Flush();
        }
        byte[] body = ReadBody(stream, headers);
        if (body == null)
        {
            return false;
        }

        // Absolute form (proxy requests): drop scheme and host.
        string target = parts[1];
        int scheme = target.IndexOf("://", StringComparison.Ordinal);
        if (scheme >= 0)
        {
            int slash = target.IndexOf('/', scheme + 3);
            target = slash < 0 ? "/" : target.Substring(slash);
        }
        int q = target.IndexOf('?');
        string path = q < 0 ? target : target.Substring(0, q);
        string query = q < 0 ? "" : target.Substring(q + 1);

        Dictionary<string, string> fields = ParseQuery(query);
        string contentType;
        headers.TryGetValue("Content-Type", out contentType);
        foreach (KeyValuePair<string, string> kv in ParseForm(contentType, body))
        {
            fields[kv.Key] = kv.Value;
        }

        if (path.StartsWith(ACCOUNT_PATH, StringComparison.Ordinal))
        {
            string reply = accounts.Handle(path.Substring(ACCOUNT_PATH.Length), fields);
            if (reply != null)
            {
                Respond(stream, 200, "application/json", Encoding.UTF8.GetBytes(reply), method == "HEAD", keepAlive);
                return keepAlive;
            }
        }
        if (path == RECHARGE_PATH)
        {
            // A billing stand-in never sells.
            Respond(stream, 200, "application/json", Encoding.UTF8.GetBytes("{\"status\":1,\"msg\":\"unpaid\"}"), method == "HEAD", keepAlive);
            return keepAlive;
        }
        if (method == "POST" && fields.ContainsKey("deviceinfo") && fields.ContainsKey("content"))
        {
            // The bug-report URL comes from the game's config, so the upload is known by its fields.
            StoreBugReport(fields);
            Respond(stream, 200, "application/json", Encoding.UTF8.GetBytes("{\"status\":0,\"msg\":\"ok\"}"), false, keepAlive);
            return keepAlive;
        }
        if (method == "GET" || method == "HEAD")
        {
            string file = LocalFile(path);
            if (file != null)
            {
                RespondFile(stream, file, method == "HEAD", keepAlive);
                return keepAlive;
            }
        }
        Respond(stream, 404, "text/plain", Encoding.UTF8.GetBytes("not found"), method == "HEAD", keepAlive);
        return keepAlive;
    }

    /// <summary>
    /// Appends one record; the game escapes each field before the form encodes it, so the
    /// values are unescaped once more.
    /// </summary>
    void StoreBugReport(Dictionary<string, string> fields)
    {
        StringBuilder record = new StringBuilder();
        record.AppendLine(string.Format("==== {0:yyyy-MM-dd HH:mm:ss} platform={1}", DateTime.Now, Field(fields, "platform")));
        record.AppendLine("version=" + WebUtility.UrlDecode(Field(fields, "version")));
        record.AppendLine("deviceinfo=" + WebUtility.UrlDecode(Field(fields, "deviceinfo")));
        record.AppendLine("content=" + WebUtility.UrlDecode(Field(fields, "content")));
        lock (bugReportLock)
        {
            File.AppendAllText(Path.Combine(root, BUG_REPORT_FILE), record.ToString(), new UTF8Encoding(false));
        }
    }

    string LocalFile(string path)
    {
        string relative = Uri.UnescapeDataString(path).TrimStart('/');
        string full = Path.GetFullPath(Path.Combine(root, relative));
        if (!full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(full))
        {
            return null;
        }
        return full;
    }

    static void RespondFile(Stream stream, string file, bool headOnly, bool keepAlive)
    {
        using (FileStream fs = File.OpenRead(file))
        {
            WriteHead(stream, 200, ContentTypeOf(file), fs.Length, keepAlive);
            if (!headOnly)
            {
                fs.CopyTo(stream);
            }
        }
        stream.Flush();
    }

    static void Respond(Stream stream, int status, string contentType, byte[] body, bool headOnly, bool keepAlive)
    {
        WriteHead(stream, status, contentType, body.Length, keepAlive);
        if (!headOnly)
        {
            stream.Write(body, 0, body.Length);
        }
        stream.Flush();
    }

    static void WriteHead(Stream stream, int status, string contentType, long length, bool keepAlive)
    {
        string reason = status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Request";
        string head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: {4}\r\n\r\n",
            status, reason, contentType, length, keepAlive ? "keep-alive" : "close");
        byte[] bytes = Encoding.ASCII.GetBytes(head);
        stream.Write(bytes, 0, bytes.Length);
    }

    static string ContentTypeOf(string file)
    {
        switch (Path.GetExtension(file).ToLowerInvariant())
        {
            case ".xml": return "text/xml";
            case ".txt": return "text/plain";
            case ".png": return "image/png";
            case ".jpg": return "image/jpeg";
            case ".zip": return "application/zip";
            default: return "application/octet-stream";
        }
    }

    /// <summary>
    /// The body by Content-Length or chunked transfer coding; null when the stream ends early.
    /// </summary>
    static byte[] ReadBody(Stream stream, Dictionary<string, string> headers)
    {
        MemoryStream body = new MemoryStream();
        string value;
        if (HeaderHas(headers, "Transfer-Encoding", "chunked"))
        {
            while (true)
            {
                string sizeLine = ReadLine(stream);
                if (sizeLine == null)
                {
                    return null;
                }
                int size = int.Parse(sizeLine.Split(';')[0].Trim(), NumberStyles.HexNumber);
                if (size == 0)
                {
                    while (!string.IsNullOrEmpty(ReadLine(stream)))
                    {
                    }
                    return body.ToArray();
                }
                if (!Copy(stream, body, size) || ReadLine(stream) == null)
                {
                    return null;
                }
            }
        }
        if (headers.TryGetValue("Content-Length", out value) && !Copy(stream, body, long.Parse(value)))
        {
            return null;
        }
        return body.ToArray();
    }

    static bool Copy(Stream from, Stream to, long count)
    {
        byte[] buffer = new byte[8192];
        while (count > 0)
        {
            int n = from.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
            if (n <= 0)
            {
                return false;
            }
            to.Write(buffer, 0, n);
            count -= n;
        }
        return true;
    }

    /// <summary>
    /// One CRLF- or LF-ended line without its ending; null at the end of the stream.
    /// </summary>
    static string ReadLine(Stream stream)
    {
        MemoryStream line = new MemoryStream();
        int b;
        while ((b = stream.ReadByte()) >= 0 && b != '\n')
        {
            line.WriteByte((byte)b);
        }
        if (b < 0 && line.Length == 0)
        {
            return null;
        }
        string text = Encoding.UTF8.GetString(line.ToArray());
        return text.EndsWith("\r") ? text.Substring(0, text.Length - 1) : text;
    }

    static bool HeaderHas(Dictionary<string, string> headers, string name, string token)
    {
        string value;
        return headers.TryGetValue(name, out value) && value.IndexOf(token, StringComparison.OrdinalIgnoreCase) >= 0;
    }

    /// <summary>
    /// The game escapes its query values as %XX sequences, so only those are decoded ('+' stays).
    /// </summary>
    static Dictionary<string, string> ParseQuery(string query)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq);
            result[Uri.UnescapeDataString(key)] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
        }
        return result;
    }

    /// <summary>
    /// Fields of an application/x-www-form-urlencoded or multipart/form-data body.
    /// </summary>
    static Dictionary<string, string> ParseForm(string contentType, byte[] body)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        if (string.IsNullOrEmpty(contentType) || body.Length == 0)
        {
            return result;
        }
        if (contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
        {
            foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                result[WebUtility.UrlDecode(key)] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
        }
        else if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
        {
            int b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0)
            {
                return result;
            }
            string boundary = "--" + contentType.Substring(b + 9).Split(';')[0].Trim('"', ' ');
            foreach (string part in Encoding.UTF8.GetString(body).Split(boundary))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                int name = part.IndexOf("name=\"", StringComparison.Ordinal);
                if (split < 0 || name < 0 || name > split)
                {
                    continue;
                }
                string key = part.Substring(name + 6, part.IndexOf('"', name + 6) - name - 6);
                string value = part.Substring(split + 4);
                result[key] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
            }
        }
        return result;
    }

    static string Field(Dictionary<string, string> fields, string key)
    {
        string value;
        return fields.TryGetValue(key, out value) ? value : "";
    }
}
