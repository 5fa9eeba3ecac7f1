using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace RC15_Patcher.Tests
{
    // Runs a copy of the built launcher (its apphost) against the stand-in update server on a free loopback port.
    public class LauncherTests : IDisposable
    {
        private static readonly string[] LauncherFiles = { "RC15_Patcher", "RC15_Patcher.dll", "RC15_Patcher.runtimeconfig.json", "RC15_Patcher.deps.json", "RC15_Compression_Handler.dll", "RestSharp.dll" };
        private static readonly string BuiltLauncher = Path.Combine(AppContext.BaseDirectory, "RC15_Patcher");
        private static readonly string GameFolder = Path.GetFileName(GlobalConst.GameLocation);
        private const string GameExe = "RobocraftClient.exe"; // the file that Program.Run starts

        private readonly string root = Directory.CreateTempSubdirectory("rc15-").FullName;
        private readonly string play;
        private readonly string game;
        private readonly List<UpdateServer> servers = new List<UpdateServer>();

        public LauncherTests()
        {
            play = Path.Combine(root, "play");
            game = Path.Combine(play, GameFolder);
            Directory.CreateDirectory(play);
            foreach (var file in LauncherFiles)
                File.Copy(Path.Combine(AppContext.BaseDirectory, file), Path.Combine(play, file));

            // v1: the version the game folder holds; v2: the current one
            var a = new byte[3000];
            new Random(1).NextBytes(a);
            Write("v1/" + GameExe, "#!/bin/sh\necho old game started\n");
            Write("v1/data/a.bin", a);
            Write("v1/data/gone.txt", "gone");
            a[100] ^= 0xFF;
            Write("v2/" + GameExe, "#!/bin/sh\necho stand-in game started\n");
            Write("v2/data/a.bin", a.Concat(new byte[] { 0, 1, 0 }).ToArray());
            Write("v2/data/b.bin", "current b");
            Write("v2/data/new.bin", "new");
            Write("v2/..\\outside.txt", "outside");
        }

        public void Dispose()
        {
            servers.ForEach(s => s.Stop());
            Directory.Delete(root, true);
        }

        private void Write(string path, string text) => Write(path, Encoding.UTF8.GetBytes(text));

        private void Write(string path, byte[] data)
        {
            path = Path.Combine(root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        // the game folder at v1, with a user's config and a file the server doesn't know
        private void GameAtV1()
        {
            foreach (var file in Directory.GetFiles(Path.Combine(root, "v1"), "*", SearchOption.AllDirectories))
                Write(Path.Combine("play", GameFolder, Path.GetRelativePath(Path.Combine(root, "v1"), file)), File.ReadAllBytes(file));
            if (!OperatingSystem.IsWindows())
                File.SetUnixFileMode(Path.Combine(game, GameExe), (UnixFileMode)0b111_101_101);
            Write("play/" + GameFolder + "/Config.xml", "mine");
            Write("play/" + GameFolder + "/data/b.bin", "mine");
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private string Serve(string compression, string launcher)
        {
            var port = FreePort();
            var server = new UpdateServer(new[] { "-port", port.ToString(), "-compression", compression, "-current", Path.Combine(root, "v2"), "-old", Path.Combine(root, "v1"), "-launcher", launcher });
            server.Start();
            servers.Add(server);
            return $"http://127.0.0.1:{port}/";
        }

        private (int code, string output) Run(params string[] args)
        {
            var info = new ProcessStartInfo(Path.Combine(play, "RC15_Patcher")) { WorkingDirectory = play, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in args)
                info.ArgumentList.Add(arg);
            using (var process = Process.Start(info))
            {
                process.StandardInput.Close();
                var error = process.StandardError.ReadToEndAsync();
                // the output ends when every process holding it (a restarted launcher, the game) has ended
                var output = process.StandardOutput.ReadToEndAsync();
                Assert.True(output.Wait(60000) && process.WaitForExit(10000), "launcher did not end");
                return (process.ExitCode, output.Result + error.Result);
            }
        }

        [Fact]
        public void StartShowsTipAndReadsArguments()
        {
            var url = Serve("Deflate", BuiltLauncher);
            var (_, output) = Run("-testing", "-compression", "Deflate", "-url", url, "-noselfupdate", "-launcherurl", url);
            Assert.Matches(@"Game Hint \[\d+/\d+\]:\n\[\w+\] .+[.!?]", output);
            Assert.Contains("LAUNCH ARGUMENTS:\ntesting\n", output);
            Assert.Contains("compression\n - Deflate\n", output);
            Assert.Contains("Using url: " + url + ".", output);
        }

        [Fact]
        public void NoGameFolderWarnsAndExits1()
        {
            var url = Serve("Gzip", BuiltLauncher);
            var (code, output) = Run("-url", url, "-launcherurl", url);
            Assert.Equal(1, code);
            Assert.Contains("No Source Files Found.", output);
        }

        [Theory]
        [InlineData("None")]
        [InlineData("Gzip")]
        [InlineData("Deflate")]
        public void PatchingGivesTheServersCurrentFiles(string compression)
        {
            GameAtV1();
            var url = Serve(compression, BuiltLauncher);
            var (_, output) = Run("-compression", compression, "-url", url, "-launcherurl", url);
            foreach (var file in new[] { GameExe, "data/a.bin", "data/b.bin", "data/new.bin" })
                Assert.Equal(File.ReadAllBytes(Path.Combine(root, "v2", file)), File.ReadAllBytes(Path.Combine(game, file)));
            Assert.DoesNotContain("File /data/a.bin is incorrect", output);
            Assert.Contains("File /data/b.bin is incorrect and will be redownloaded.", output);
            Assert.Contains("File /data/new.bin is incorrect and will be redownloaded.", output);
            Assert.Contains("Removing: /data/gone.txt", output);
            Assert.Contains("Skipping: /../outside.txt is outside the game folder.", output);
            Assert.False(File.Exists(Path.Combine(play, "outside.txt")));
            Assert.DoesNotContain("/Config.xml", output);
            Assert.Equal("mine", File.ReadAllText(Path.Combine(game, "Config.xml")));
        }

        [Fact]
        public void ServerErrorsAreReported()
        {
            var url = Serve("Gzip", BuiltLauncher);
            Write("play/" + GameFolder + "/" + GameExe, "unknown");
            Assert.Contains("Could not find an upgrade path.\nNo Upgrade Path", Run("-url", url, "-launcherurl", url).output);
            File.Delete(Path.Combine(game, GameExe));
            Write("play/" + GameFolder + "/Config.xml", "mine");
            Assert.Contains("Invalid Source Files.\nInvalid Files", Run("-url", url, "-launcherurl", url).output);
            var output = Run("-url", $"http://127.0.0.1:{FreePort()}/", "-launcherurl", url).output;
            Assert.Contains("An unknown error occured connecting to the web server", output);
            Assert.Contains("Connection refused", output);
        }

        [Fact]
        public void SelfUpdateReplacesTheLauncherAndRestarts()
        {
            GameAtV1();
            var newLauncher = File.ReadAllBytes(BuiltLauncher).Concat(Encoding.ASCII.GetBytes("new")).ToArray();
            Write("new/RC15 Launcher", newLauncher);
            var url = Serve("Gzip", Path.Combine(root, "new/RC15 Launcher"));
            var (_, output) = Run("-url", url, "-launcherurl", url);
            Assert.Single(output.Split("Updating launcher, please wait...")[1..]);
            Assert.Equal(2, output.Split("Starting launcher...").Length - 1);
            Assert.Equal(newLauncher, File.ReadAllBytes(Path.Combine(play, "RC15_Patcher")));
            Assert.False(File.Exists(Path.Combine(play, "RC15_Patcher.old")));
            Assert.Contains("stand-in game started", output);
        }

        [Fact]
        public void AFailedSelfUpdateDownloadKeepsTheLauncher()
        {
            // a server that offers another launcher's checksum but fails its download
            var url = $"http://127.0.0.1:{FreePort()}/";
            using var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            new System.Threading.Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = server.GetContext();
                        ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/LAUNCHER-SHA.txt" ? 200 : 404;
                        ctx.Response.Close(Encoding.ASCII.GetBytes(new string('0', 64)), false);
                    }
                }
                catch (Exception) { } // the listener stopped
            }) { IsBackground = true }.Start();
            var launcher = File.ReadAllBytes(Path.Combine(play, "RC15_Patcher"));
            var (_, output) = Run("-url", url, "-launcherurl", url);
            Assert.Contains("Updating launcher, please wait...", output);
            Assert.Equal(launcher, File.ReadAllBytes(Path.Combine(play, "RC15_Patcher")));
            Assert.False(File.Exists(Path.Combine(play, "RC15_Patcher.old")));
        }

        [Fact]
        public void GameStartsAfterPatching()
        {
            GameAtV1();
            var url = Serve("Gzip", BuiltLauncher);
            var output = Run("-url", url, "-launcherurl", url).output;
            var started = output.IndexOf("Starting Game\nstand-in game started\n");
            Assert.True(started > output.LastIndexOf("Updating: "), output);
        }
    }
}
