// Stands in for the launcher's update server: answers UpdatePath and serves patches and the launcher from the folders it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using RC15_Compression_Handler;

public class UpdateServer
{
    private static readonly string EmptySha = Sha(new byte[0]);

    private readonly HttpListener listener = new HttpListener();
    private readonly ICompressor compressor;
    private readonly Dictionary<string, byte[]> current = new Dictionary<string, byte[]>();
    // every file of every version held, by (path, SHA-256)
    private readonly Dictionary<(string, string), byte[]> known = new Dictionary<(string, string), byte[]>();
    private readonly byte[] launcher;

    /// <summary>
    /// Arguments: -port N -compression None|Gzip|Deflate -current DIR [-old DIR]... [-launcher FILE]
    /// </summary>
    public UpdateServer(string[] args)
    {
        var port = 0;
        var type = CompressorType.Gzip;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "-port": port = int.Parse(args[i + 1]); break;
                case "-compression": type = Enum.Parse<CompressorType>(args[i + 1]); break;
                case "-current": Load(args[i + 1], current); break;
                case "-old": Load(args[i + 1], null); break;
                case "-launcher": launcher = File.ReadAllBytes(args[i + 1]); break;
                default: throw new ArgumentException("Unknown argument " + args[i]);
            }
        }
        compressor = CompressionFactory.GetCompressor(type);
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    }

    public static void Main(string[] args)
    {
        var server = new UpdateServer(args);
        server.Start();
        Console.WriteLine("Update server listening on " + server.listener.Prefixes.First());
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try { Handle(listener.GetContext()); }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }
        }) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    private void Load(string dir, Dictionary<string, byte[]> into)
    {
        foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
        {
            // paths go out with '/' whatever the server's system
            var key = "/" + Path.GetRelativePath(dir, file).Replace('\\', '/');
            var bytes = File.ReadAllBytes(file);
            known[(key, Sha(bytes))] = bytes;
            if (into != null) into[key] = bytes;
        }
    }

    private void Handle(HttpListenerContext ctx)
    {
        var status = 200;
        byte[] body;
        var path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
        if (path == "/UpdatePath" && ctx.Request.HttpMethod == "POST")
            body = UpdatePath(new StreamReader(ctx.Request.InputStream).ReadToEnd(), ref status);
        else if (path == "/Patch")
            body = Patch(ctx.Request.QueryString["file"], ctx.Request.QueryString["from"], ref status);
        else if (path == "/LAUNCHER-SHA.txt" && launcher != null)
            body = Encoding.ASCII.GetBytes(Sha(launcher).ToLowerInvariant());
        else if (path == "/RC15 Launcher.exe" && launcher != null)
            body = launcher;
        else
            body = Error(404, "Not Found", ref status);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentLength64 = body.Length;
        ctx.Response.OutputStream.Write(body);
        ctx.Response.Close();
    }

    private byte[] UpdatePath(string json, ref int status)
    {
        Dictionary<string, string> manifest = null;
        try { manifest = JsonSerializer.Deserialize<Dictionary<string, string>>(json); }
        catch (JsonException) { }
        if (manifest == null || manifest.Count == 0 || manifest.Values.Any(h => h == null || h.Length != 64 || !h.All(Uri.IsHexDigit)))
            return Error(400, "Invalid Files: the manifest lists no file, or a checksum that is not SHA-256.", ref status);
        manifest = manifest.ToDictionary(x => x.Key, x => x.Value.ToUpperInvariant());
        if (!manifest.Any(x => known.ContainsKey((x.Key, x.Value))))
            return Error(404, "No Upgrade Path: no file matches a version this server holds.", ref status);

        var answer = new Dictionary<string, FileUpdateInfo>();
        foreach (var file in current)
        {
            var has = manifest.TryGetValue(file.Key, out var sha);
            if (has && sha == Sha(file.Value))
                continue;
            var patchable = has && known.ContainsKey((file.Key, sha));
            var from = patchable ? sha : EmptySha;
            answer[file.Key] = new FileUpdateInfo("Patch?file=" + Uri.EscapeDataString(file.Key) + "&from=" + from, !patchable);
        }
        foreach (var file in manifest.Keys.Where(k => !current.ContainsKey(k)))
            answer[file] = new FileUpdateInfo(true);
        return JsonSerializer.SerializeToUtf8Bytes(answer);
    }

    // "<new length>;" then the compressed (int32 position, byte value) records that turn the old file into the current one
    private byte[] Patch(string file, string from, ref int status)
    {
        byte[] old = from == EmptySha ? new byte[0] : null;
        if (file == null || !current.TryGetValue(file, out var target) || (old == null && !known.TryGetValue((file, from), out old)))
            return Error(404, "Not Found", ref status);
        var records = new MemoryStream();
        using (var writer = new BinaryWriter(records))
        {
            for (int i = 0; i < target.Length; i++)
            {
                if (i >= old.Length || old[i] != target[i])
                {
                    writer.Write(i);
                    writer.Write(target[i]);
                }
            }
        }
        return Encoding.ASCII.GetBytes(target.Length + ";").Concat(compressor.Compress(records.ToArray())).ToArray();
    }

    private static byte[] Error(int code, string text, ref int status)
    {
        status = code;
        return Encoding.UTF8.GetBytes(text);
    }

    private static string Sha(byte[] data)
    {
        return Convert.ToHexString(SHA256.HashData(data));
    }
}
