/*
 * Copies console and engine log output into a timestamped file in a Logs folder beside the data
 * folder. Start deletes old logs, picks the file name, writes a header and, for the All type,
 * subscribes to both log callbacks. OnDestroy flushes the buffer and unsubscribes. Entries are
 * buffered in a StringBuilder and appended in a batch, either by an end-of-frame coroutine once
 * more than 200 are pending or at destroy. Colour, bold and italic tags are stripped before
 * buffering.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using UnityEngine;

namespace CustomClasses
{
    public class CustomLogger : MonoBehaviour
    {
        private static string FolderPath
        {
            get
            {
                return Application.dataPath.FastConcat("/../Logs");
            }
        }
        private const string FILENAME_EXTENSION = ".log";
        /// <summary>
        /// Log files created more than this many days ago are deleted at Start.
        /// </summary>
        private const double FILE_LIFETIME_DAYS = 3d;

        public string filename = "default";

        private string path;
        public CustomLogType logType;
        private int _writes;
        private bool _runningWriteTask;
        private StringBuilder _writePending = new StringBuilder();

        void Start()
        {
            // Cleanup runs before the new file exists, so only files from earlier sessions can be
            // removed.
            CleanupOldFiles();

            if (Directory.Exists(FolderPath) == false)
                DirectoryUtil.CreateDirectoryAndLog(FolderPath);
            
            var dt = System.DateTime.Now;

            // Builds a name of the form
            // Logs/log_<filename>_<day-month-year_hour-minute-second>.log.
            var path = FastConcatUtility.FastConcatLoop(FolderPath, "/log", "_", filename, "_", dt.ToString("dd-MM-yyyy_HH-mm-ss"), FILENAME_EXTENSION);
            Utility.Console.Log("  Starting Custom Logger " + path);
            // The field is set before the first Write, because TryWriteToFile skips flushing while
            // it is empty.
            this.path = path;

            Write("\n-- Start Log " + dt.ToString("dd.MM.yyyy HH:mm:ss") + " --\n\n", false);

            // Only the All type subscribes; any other value writes just the header.
            switch (logType)
            {
                case CustomLogType.All:
                    Utility.Console.LogCallback += UtilityConsoleLog;
                    LogDispatcher.LogCallback += DebugLog;
                    break;
            }
        }

        void OnDestroy()
        {
            // Flushes whatever is still buffered before the callbacks are removed.
            WriteRightNow();
            switch (logType)
            {
                case CustomLogType.All:
                    Utility.Console.LogCallback -= UtilityConsoleLog;
                    LogDispatcher.LogCallback -= DebugLog;
                    break;
            }
        }

        void CleanupOldFiles()
        {
            if (Directory.Exists(FolderPath))
            {
                string[] files = Directory.GetFiles(FolderPath);
                foreach (string filePath in files)
                {
                    if (filePath.EndsWith(FILENAME_EXTENSION, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var creationTime = File.GetCreationTime(filePath);
                        if ((DateTime.Now - creationTime).TotalDays > FILE_LIFETIME_DAYS)
                        {
                            File.Delete(filePath);
                            Utility.Console.LogWarning(string.Format("Removing log file {0} because it's older than {1} days", filePath, FILE_LIFETIME_DAYS));
                        }
                    }
                }
            }
        }
        void UtilityConsoleLog(string txt, Utility.ConsoleLogType logType)
        {
            try
            {
                txt = "[" + logType + "] " + txt + "\n";
                var wtxt = RemoveRichText(txt);

                Write(wtxt);
            }
            catch { }
        }

        public void DebugLog(string txt, string stackTrace, LogType logType)
        {
            try
            {
                // The stack trace is added on its own line only when one is given.
                if (string.IsNullOrEmpty(stackTrace))
                {
                    txt = "[" + logType + "] " + txt + "\n";
                }
                else
                {
                    txt = "[" + logType + "] " + txt + "\n Stack: " + stackTrace + "\n";
                }
                var wtxt = RemoveRichText(txt);
                Write(wtxt);
            }
            catch { }
        }

        void Print(string line)
        {
            line = line + "\n";
            var wtxt = RemoveRichText(line);
            Write(wtxt);
        }

        void Write(string text, bool writeDate = true)
        {
            if (writeDate)
            {
                // Entries get a local hour:minute:second prefix. AppendLine adds a line break
                // after text that already ends in one, so entries end up separated by a blank
                // line.
                _writePending.AppendLine("[" + DateTime.Now.ToString("HH':'mm':'ss") + "] " + text);
            }
            else
            {
                _writePending.AppendLine(text);
            }
            _writes++;

            TryWriteToFile();
        }

        void TryWriteToFile()
        {
            if (string.IsNullOrEmpty(path))
                return;

            // A flush is scheduled only once more than 200 entries are pending, so the 201st write
            // starts the coroutine. The flag stops a second coroutine from starting while the
            // first waits.
            if (_writes > 200 && _runningWriteTask == false)
                StartCoroutine(WriteAtEndOfFrame());
        }

        IEnumerator WriteAtEndOfFrame()
        {
            if (_runningWriteTask)
                yield break;

            _runningWriteTask = true;
            // Waiting for the end of the frame lets entries written later in the same frame go out
            // in the same append.
            yield return WaitCache.WaitForEndOfFrame();
            WriteRightNow();
            _runningWriteTask = false;
            yield break;
        }

        void WriteRightNow()
        {
            if (_writes > 0)
            {
                File.AppendAllText(path, _writePending.ToString());
                _writePending.Length = 0;
                _writes = 0;
            }
        }

        /// <summary>
        /// Strips colour, bold and italic markup; for example
        /// "&lt;color=red&gt;&lt;b&gt;Hit&lt;/b&gt;&lt;/color&gt;" becomes "Hit".
        /// </summary>
        static string RemoveRichText(string input)
        {
            input = RemoveRichTextDynamicTag(input, "color");
            input = RemoveRichTextTag(input, "b");
            input = RemoveRichTextTag(input, "i");

            return input;
        }

        static string RemoveRichTextDynamicTag(string input, string tag)
        {
            //Do not use custom string library functions here as they may be out of date.
            int removeIndex = -1;

            while (true)
            {
                // Each pass removes one opening tag such as "<color=red>", from its start through
                // the first '>' after it.
                removeIndex = input.IndexOf("<" + tag + "=");
                if (removeIndex == -1)
                {
                    break;
                }
                string tempString = input.Substring(removeIndex, input.Length - removeIndex);
                int closingIndex = tempString.IndexOf('>');
                // The substring begins with '<', so a '>' can only be at index 1 or later. With no
                // '>' at all, the loop stops and the partial tag is left in place.
                if (closingIndex > 0)
                {
                    input = input.Remove(removeIndex, closingIndex + 1);
                }
                else
                {
                    break;
                }
            }
            // Closing tags such as "</color>" are removed in a second pass.
            input = RemoveRichTextTag(input, tag, false);
            return input;
        }

        static string RemoveRichTextTag(string input, string tag, bool isStart = true)
        {
            while (true)
            {
                int removeIndex;
                if (isStart)
                {
                    removeIndex = input.IndexOf("<" + tag + ">");
                }
                else
                {
                    removeIndex = input.IndexOf("</" + tag + ">");
                }
                if (removeIndex == -1)
                {
                    break;
                }
                // Removes 3 characters for "<b>" (2 plus the tag length of 1) and 4 for "</b>",
                // the extra one being the slash.
                input = input.Remove(removeIndex, (2 + tag.Length) + (isStart ? 0 : 1));
            }
            // In opening-tag mode, the method then calls itself in closing mode to strip the
            // matching closing tags.
            if (isStart) input = RemoveRichTextTag(input, tag, false);
            return input;
        }
    }
}
