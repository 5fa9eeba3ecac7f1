/*
 * Runs the launcher from startup until the game starts. Main shows a game tip, parses "-key value"
 * arguments, applies -testing, -compression and -url, and then calls Run. Run deletes a leftover
 * ".old" launcher and may replace and restart the launcher when its SHA-256 differs from the
 * published one. It exits if the game folder is missing. CheckAndPatch posts the folder's checksum
 * manifest to the update server, downloads a patch for each file the server lists and passes it to
 * DifferenceFile.ApplyPatch, and after that the game is started.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Text;
using System.Runtime.InteropServices;
using System.Linq;
using RestSharp;
using System.Net.WebSockets;
using System.Threading.Tasks;
using RC15_Compression_Handler;
using RC15_Patcher;

namespace RC15_Patcher
{
    public class Program
    {
        /// <summary>
        /// Assigned in Main before Run, which uses it through CheckAndPatch.
        /// </summary>
        DifferenceFile differenceFile;
        /// <summary>
        /// Kept so PatchLauncher can restart the new launcher with the same arguments.
        /// </summary>
        static string[] allArgs;

        /// <summary>
        /// Maps each "-key" name, without its dash, to its value, or to "" for a bare flag.
        /// </summary>
        static Dictionary<string, string> arguments = new Dictionary<string, string>();
        static async Task Main(string[] args)
        {
            allArgs = args;

            Log.Write("Starting launcher...", Log.Severity.Info, "Initialization");

            // Game Tips
            try
            {
                // Kept in its own try so that a failing tip only logs an error and the launch
                // continues.
                var tip = GameTips.GetRandomTip(out var idx);
                Log.Write("\n\n" + GameTips.GetHeader(idx) + "\n" + tip + "\n\n", Log.Severity.GameTip);
            }
            catch(Exception)
            {
                Log.Write("\n\nFailed to load game tip\n\n", Log.Severity.Error);
            }

            //reading in the arguments
            try
            {
                var tempkey = "";
                // An item that starts with "-" opens a key, and later items are appended to its
                // value with no separator, so "-compression Deflate -testing" gives compression
                // "Deflate" and testing "". A value before any key, or a repeated key, throws and
                // the process exits with code 1.
                foreach (var item in args)
                {
                    if (item.StartsWith("-"))
                    {
                        tempkey = item.Substring(1);
                        arguments.Add(tempkey, "");
                    }
                    else
                    {
                        arguments[tempkey] += item;
                    }
                }
                foreach(var item in arguments)
                {
                    item.Value.Trim();
                }
            }
            catch(Exception e)
            {
                Log.Write("Failed to parse argumets\n" + e.ToString(), Log.Severity.Error);
                Environment.Exit(1);
            }

            try
            {
                var isTesting = false;
                // -testing turns on debug output and, inside Run, blocks the self-update.
                if (arguments.ContainsKey("testing"))
                {
                    isTesting = true;
                    Log.WriteDebug = true;
                }

                Log.Write("LAUNCH ARGUMENTS:", Log.Severity.Debug);
                foreach (var kvp in arguments)
                {
                    Log.Write(kvp.Key, Log.Severity.Debug);
                    Log.Write(" - " + kvp.Value, Log.Severity.Debug);
                    Log.Write("", Log.Severity.Debug);
                }

                Program p = new Program();
                var cType = CompressorType.Gzip;
                // Enum.Parse matches member names case-sensitively, so "Deflate" works while
                // "deflate" throws, and the catch below reports the error.
                if (arguments.ContainsKey("compression"))
                    cType = (CompressorType)Enum.Parse(typeof(CompressorType), arguments["compression"]);

                var url = "https://updates.example/";
                if (arguments.ContainsKey("url"))
                {
                    url = arguments["url"];
                    Log.Write($"Using url: {url}.", Log.Severity.Info);
                }

                p.differenceFile = new DifferenceFile(cType);
                // Self-update stays on unless -noselfupdate is given.
                await p.Run(isTesting, url, !arguments.ContainsKey("noselfupdate"));
            }
            catch (Exception e)
            {
                // Any failure is printed, and the console waits for Enter before Main returns.
                Log.Write("ERROR:", Log.Severity.Error);
                Log.Write(e.ToString(), Log.Severity.Info);
                Console.ReadLine();
            }
        }
        async Task Run(bool testing, string url, bool selfUpdate)
        {
            // This file is left by a previous self-update. Deleting it first lets PatchLauncher
            // move the executable to that name again.
            var preexisting = Process.GetCurrentProcess().MainModule.FileName + ".old";
            if (File.Exists(preexisting))
            {
                await DeleteOldPatcher(preexisting);
            }

            // PatcherRequiresUpdates runs first, so the network check happens even when testing or
            // -noselfupdate blocks the update.
            if (PatcherRequiresUpdates() && !testing && selfUpdate)
            {
                Log.Write("Updating launcher, please wait...", Log.Severity.Warning);
                // On success PatchLauncher starts the new launcher and exits this process, so the
                // lines below run only when no update took place.
                PatchLauncher();
            }

            if (!GameFilesExist())
            {
                // Substring(2) drops the leading "./", so the message names the bare folder.
                Log.Write("No Source Files Found. Please aquire legitimate source. If you have the files - move the files to a folder named " + @"./robocraft15".Substring(2), Log.Severity.Warning);
                Console.ReadLine();
                Environment.Exit(1);
            }

            await CheckAndPatch(testing, url);

            Log.Write("\nStarting Game", Log.Severity.Prompt);
            
            Thread.Sleep(150);

            // Both paths are relative to the current directory, so the launcher must start in the
            // folder that contains the game folder.
            var proc = Process.Start(new ProcessStartInfo(@"./robocraft15/RobocraftClient.exe") { WorkingDirectory = @"./robocraft15" });

            Thread.Sleep(2000); //sleep for a bit to allow the game to start
        }
        bool GameFilesExist()
        {
            return Directory.Exists(@"./robocraft15");
        }
        /// <summary>
        /// The request body is the manifest dictionary as JSON. A successful reply maps the same
        /// relative paths to FileUpdateInfo entries.
        /// </summary>
        async Task CheckAndPatch(bool testing, string url)
        {
            Log.Write("Validating Game Files...", Log.Severity.Info);
            var fileHashes = differenceFile.GenerateManifest(@"./robocraft15");

            var client = new RestClient(url);
            var request = new RestRequest("UpdatePath", Method.POST);
            request.AddJsonBody(fileHashes);

            var response = await client.ExecuteAsync(request);

            // Known failures are told apart by text in the response body, and every failure branch
            // waits for Enter and then exits with code 0.
            if (!response.IsSuccessful)
            {
                if (response.Content.Contains("No Upgrade Path"))
                {
                    Log.Write("\nCould not find an upgrade path.", Log.Severity.Error);
                    Log.Write(response.Content, Log.Severity.Warning);
                    Console.ReadLine();
                    Environment.Exit(0);
                }
                if (response.Content.Contains("Invalid Files"))
                {
                    Log.Write("\nInvalid Source Files.", Log.Severity.Error);
                    Log.Write(response.Content, Log.Severity.Warning);
                    Console.ReadLine();
                    Environment.Exit(0);
                }

                Log.Write("\nAn unknown error occured connecting to the web server", Log.Severity.Error);
                if (response.ErrorException != null)
                    Log.Write(response.ErrorException.ToString(), Log.Severity.Info);
                Log.Write(response.Content, Log.Severity.Info);
                Console.ReadLine();
                Environment.Exit(0);
            }

            var updateFiles = RestSharp.SimpleJson.DeserializeObject<Dictionary<string, FileUpdateInfo>>(response.Content);

            //write all files
            foreach (var c in updateFiles)
            {
                if (c.Value.IsRemoveRequest())
                {
                    Log.Write("Removing: " + c.Key, Log.Severity.Warning);
                    continue;
                }

                //create the file if it does not exist
                var fileToCreate = "./robocraft15" + c.Key;
                // Server keys begin with the separator that GenerateManifest leaves, so
                // "/Data/a.bin" becomes a path inside the game folder. A key such as "/../x.dll"
                // resolves outside the folder and is skipped.
                if (!IsInsideGameFolder(fileToCreate))
                {
                    Log.Write("Skipping: " + c.Key + " is outside the game folder.", Log.Severity.Warning);
                    continue;
                }
                // A missing file, or one flagged for redownload, is created or truncated to zero
                // bytes, so its content comes entirely from the patch records.
                if (c.Value.NeedsRedownload() || !File.Exists(fileToCreate))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fileToCreate));
                    File.Create(fileToCreate).Close();
                    if (c.Value.NeedsRedownload())
                    {
                        Log.Write($"File {c.Key} is incorrect and will be redownloaded.", Log.Severity.Warning);
                    }
                }


                Log.Write("Updating: " + c.Key, Log.Severity.Prompt);
                differenceFile.ShowStartProgress(); //show initial progress bar

                var filerequest = new RestRequest(c.Value.path);
                List<byte> fileBytes = client.DownloadData(filerequest).ToList();
                //read in the max length first
                bool maxLengthFound = false;
                List<byte> allMaxLengthReadin = new List<byte>();
                int maxLength = 0;
                // The download starts with the target length as decimal text ending in ";", for
                // example "4096;", followed by the compressed patch. Bytes move one at a time into
                // allMaxLengthReadin until the decoded text contains ";"; if there is no ";",
                // RemoveAt on the emptied list throws.
                while (!maxLengthFound)
                {
                    allMaxLengthReadin.AddRange(fileBytes.Take(1));
                    fileBytes.RemoveAt(0);

                    var asciiString = Encoding.UTF8.GetString(allMaxLengthReadin.ToArray());
                    if (asciiString.Contains(';'))
                    {
                        maxLengthFound = true;
                        // Drops the ";" before parsing, so "4096;" gives 4096.
                        maxLength = int.Parse(asciiString.Remove(asciiString.Length - 1, 1));
                    }
                }
                
                await differenceFile.ApplyPatch(fileToCreate, fileBytes.ToArray(), maxLength);
            }
        }

        /// <summary>
        /// Compares full paths against the game folder with a separator appended, so a sibling
        /// folder whose name merely begins with the game folder's name does not count as a prefix
        /// match. Case is ignored only on Windows.
        /// </summary>
        private static bool IsInsideGameFolder(string path)
        {
            var baseDir = Path.GetFullPath(@"./robocraft15");
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            var comparison = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return Path.GetFullPath(path).StartsWith(baseDir, comparison);
        }

        /// <summary>
        /// Retries the delete every 100 ms for as long as it raises IOException; any other
        /// exception propagates.
        /// </summary>
        async Task DeleteOldPatcher(string processName)
        {
            bool run = true;
            while (run)
            {
                try
                {
                    File.Delete(processName);
                    run = false;
                }
                catch (IOException)
                {
                    await Task.Delay(100);
                }
            }
        }

        /// <summary>
        /// Moves the running executable to ".old", downloads the new one to the original path,
        /// restarts it with the original arguments and exits. If the download throws, any partial
        /// file is deleted, the old executable is moved back and the exception is rethrown.
        /// </summary>
        void PatchLauncher()
        {
            string baseUrl = "https://github.com/example-org/RC15-Launcher-Public/raw/main/";
            if (arguments.ContainsKey("launcherurl"))
                baseUrl = arguments["launcherurl"];
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                //do nothing
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                //do nothing
            }


            // "%20" is the URL-encoded space in the file name.
            string fileUrl = baseUrl + "RC15%20Launcher.exe";

            string launcher = Process.GetCurrentProcess().MainModule.FileName;
            string workingDir = Environment.CurrentDirectory;

            File.Move(launcher, launcher + ".old");

            try
            {
                WebHandler.DownloadFile(fileUrl, launcher, true);
            }
            catch
            {
                if (File.Exists(launcher))
                    File.Delete(launcher);
                File.Move(launcher + ".old", launcher);
                throw;
            }
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                File.SetUnixFileMode(launcher, File.GetUnixFileMode(launcher + ".old")); //the download is not executable yet
            System.Threading.Thread.Sleep(1000); //wait for file creation
            StringBuilder sb = new StringBuilder();
            // Rebuilds the command line by joining the original arguments with spaces.
            foreach(var item in allArgs)
            {
                sb.Append(item + " ");
            }
            Process.Start(new ProcessStartInfo(launcher, sb.ToString()) { WorkingDirectory = workingDir });
            Environment.Exit(0);
        }

        /// <summary>
        /// Fetches the published checksum text and compares its first 64 characters, the length of
        /// a hex SHA-256, with this executable's hash in lowercase. The published value must
        /// therefore be lowercase hex to match. A failed download or a text shorter than 64
        /// characters is reported, waits for a key and counts as no update.
        /// </summary>
        bool PatcherRequiresUpdates()
        {
            string baseUrl = "https://raw.githubusercontent.com/example-org/RC15-Launcher-Public/main/";
            if (arguments.ContainsKey("launcherurl"))
                baseUrl = arguments["launcherurl"];
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                //do nothing
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                //do nothing
            }


            string shaUrl = baseUrl + "LAUNCHER-SHA.txt";

            //get the uploaded file hash
            string latestChecksum = string.Empty;
            try
            {
                latestChecksum = WebHandler.DownloadString(shaUrl).Substring(0, 64);
            }
            catch (Exception e)
            {
                Console.WriteLine("Could not check for updates.");
                Console.WriteLine(e.Message);
                Console.WriteLine("\n Press any key to skip & continue.");
                Console.ReadKey();
                Console.Clear();
                return false;
            }

            string fileChecksum = GetChecksum(Process.GetCurrentProcess().MainModule.FileName).ToLower();
            return latestChecksum != fileChecksum;
        }

        /// <summary>
        /// Returns the file's SHA-256 as 64 uppercase hex digits without dashes; the manifest sends
        /// this form, and PatcherRequiresUpdates lowercases it.
        /// </summary>
        internal static string GetChecksum(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                SHA256Managed sha = new SHA256Managed();
                byte[] checksum = sha.ComputeHash(stream);
                return BitConverter.ToString(checksum).Replace("-", String.Empty);
            }
        }

        /// <summary>
        /// Returns the SHA-256 of the string's UTF-8 bytes as lowercase hex, two digits per byte.
        /// </summary>
        internal static string sha256_hash(string value)
        {
            StringBuilder Sb = new StringBuilder();

            using (SHA256 hash = SHA256.Create())
            {
                Encoding enc = Encoding.UTF8;
                byte[] result = hash.ComputeHash(enc.GetBytes(value));

                foreach (byte b in result)
                    Sb.Append(b.ToString("x2"));
            }

            return Sb.ToString();
        }
    }
}
