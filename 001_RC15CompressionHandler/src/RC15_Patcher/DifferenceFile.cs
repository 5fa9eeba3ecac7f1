/*
 * Builds a checksum manifest of a folder and applies byte-level patches to single files.
 * GenerateManifest hashes, in parallel, every file no ignoredFiles pattern matches, and keys each
 * SHA-256 by the path with the folder text removed. ApplyPatch decompresses the patch with the
 * compressor chosen at construction, overwrites the listed offsets in the target file, truncates
 * the result to maxLength and writes it back. It reports progress in MAX_PROGRESS steps through
 * OnProgress.
 */
using RC15_Compression_Handler;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace RC15_Patcher
{
    public class DifferenceFile
    {
        /// <summary>
        /// Must match the compression of the patches the server sends; the parameterless
        /// constructor picks Gzip.
        /// </summary>
        private readonly ICompressor compressor;
        public DifferenceFile()
        {
            this.compressor = CompressionFactory.GetCompressor(CompressorType.Gzip);
        }
        public DifferenceFile(CompressorType compressorType)
        {
            this.compressor = CompressionFactory.GetCompressor(compressorType);
        }

        private const int MAX_PROGRESS = 5;


        /// <summary>
        /// Each pattern is tested against the full path from Directory.GetFiles, folder prefix
        /// included, and any match keeps the file out of the manifest. The bracketed classes accept
        /// either path separator.
        /// </summary>
        private static System.Text.RegularExpressions.Regex[] ignoredFiles = new System.Text.RegularExpressions.Regex[]
        {
            new System.Text.RegularExpressions.Regex("^.*.bat$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
            new System.Text.RegularExpressions.Regex("^.*_ControlRemap$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
            new System.Text.RegularExpressions.Regex("HintProgress.txt.*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
            new System.Text.RegularExpressions.Regex("output_log.txt.*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
            new System.Text.RegularExpressions.Regex("Config.xml.*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
            new System.Text.RegularExpressions.Regex("Config_Template.xml.*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
            new System.Text.RegularExpressions.Regex("Cache.*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
            new System.Text.RegularExpressions.Regex(@"RobocraftClient_Data[/\\\\]Mono.*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
            new System.Text.RegularExpressions.Regex(@"RobocraftClient_Data[/\\\\]Plugins.*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
            new System.Text.RegularExpressions.Regex(@"RobocraftClient_Data[/\\\\]Resources.*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
            new System.Text.RegularExpressions.Regex(@"EasyAntiCheat.*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
            new System.Text.RegularExpressions.Regex(@"resources.assets$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
            new System.Text.RegularExpressions.Regex(@"sharedassets0.assets$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
        };

        public Dictionary<string, string> GenerateManifest(string folder, bool debug = false)
        {
            Log.Write("Generate Manifest for " + folder, Log.Severity.Debug);
            var allFiles = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);

            var hashes = new ConcurrentDictionary<string, string>();

            // Files are hashed concurrently, which is why a ConcurrentDictionary is used. Each key
            // is a distinct path from GetFiles.
            Parallel.ForEach(allFiles, (file, state) =>
            {
                foreach(var regex in ignoredFiles)
                {
                    if (regex.Match(file).Success)
                    {
                        Log.Write($"Ignoring: {file}. Match: {regex}", Log.Severity.Debug);
                        // Returning from the lambda skips only this file, like continue in an
                        // ordinary loop.
                        return;
                    }
                }
                var fileChecksum = Program.GetChecksum(file);
                hashes.TryAdd(file, fileChecksum);
            });

            // Replace removes the folder text, so with folder "./game" the file
            // "./game/Data/a.bin" becomes "/Data/a.bin". The query is lazy: it runs once for
            // logging and again for ToDictionary.
            var sortedResults = hashes.Select(c => new KeyValuePair<string, string>(c.Key.Replace(folder, ""), c.Value)).OrderBy(x => x.Key);
            foreach(var kvp in sortedResults)
            {
                Log.Write(kvp.Key + " : " + kvp.Value, Log.Severity.Debug);
            }
            return sortedResults.ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Increments the caller's counter and prints it as a whole percent of MAX_PROGRESS; for
        /// example, step 3 of 5 shows 60%. The leading \r rewrites the same console line, the
        /// trailing spaces cover longer earlier text, and the final step switches the color from
        /// Warning to Prompt. Nothing is printed while debug output is on.
        /// </summary>
        private void OnProgress(string text, ref int progress)
        {
            progress++;
            var color = progress == MAX_PROGRESS ? Log.Severity.Prompt : Log.Severity.Warning;
            if (!Log.WriteDebug)
                Log.Write($"\r{text}: {progress / (float)MAX_PROGRESS:P0}       ", color, null, false);
        }

        public void ShowStartProgress()
        {
            // Starting at -1 makes the increment land on 0, so the bar first shows 0%.
            int progress = -1;
            OnProgress(progressText, ref progress);
        }

        private static readonly string progressText = "Progress: ";
        /// <summary>
        /// Expects the decompressed patch to be a run of five-byte records, each a little-endian
        /// Int32 offset read by BinaryReader followed by the byte to store there. A repeated offset
        /// throws on Add, and a trailing partial record throws EndOfStreamException.
        /// </summary>
        public async Task ApplyPatch(string file, byte[] patch, int maxLength)
        {
            int progress = 0;
            Dictionary<int, byte> diffDictionary = new Dictionary<int, byte>(maxLength);


            //read in the target file
            Log.Write(" - - Loading in target file", Log.Severity.Debug);
            var targetFile = await File.ReadAllBytesAsync(file);
            OnProgress(progressText, ref progress);
            await Task.Delay(1);

            Log.Write(" - - Decompress Patch", Log.Severity.Debug);
            var patchDecompress = compressor.Decompress(patch);
            OnProgress(progressText, ref progress);
            await Task.Delay(1);

            Log.Write(" - - Loading Differences", Log.Severity.Debug);
            //read in the patch file
            using (var stream = new MemoryStream(patchDecompress))
            using (var reader = new BinaryReader(stream))
            {
                while (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    var pos = reader.ReadInt32();
                    var val = reader.ReadByte();
                    diffDictionary.Add(pos, val);
                }
            }
            OnProgress(progressText, ref progress);
            await Task.Delay(1);

            Log.Write(" - - Applying Patch", Log.Severity.Debug);
            //apply the patch file
            byte[] patchedFile;
            using (var modified = new MemoryStream())
            {
                modified.Write(targetFile);
                foreach (var kvp in diffDictionary)
                {
                    // Seeking past the end and then writing grows the MemoryStream and zero-fills
                    // the gap. For example, a 10-byte file with a record at offset 15 becomes 16
                    // bytes, with bytes 10 to 14 set to zero.
                    modified.Seek(kvp.Key, SeekOrigin.Begin);
                    modified.WriteByte(kvp.Value);
                }
                patchedFile = modified.ToArray();
            }
            OnProgress(progressText, ref progress);
            await Task.Delay(1);


            //write to the original file
            Log.Write(" - - Writing Patch", Log.Severity.Debug);
            // Take(maxLength) trims a file that shrank; for example, 16 patched bytes with
            // maxLength 12 writes 12 bytes. A maxLength longer than the data keeps all of it
            // without padding.
            await File.WriteAllBytesAsync(file, patchedFile.Take(maxLength).ToArray());

            Log.Write(" \\ \\ Complete", Log.Severity.Debug);
            OnProgress(progressText, ref progress);
            Log.Write($"\n", Log.Severity.Info);
        }
    }

}
