/*
 * Writes console lines colored by severity, hides Debug messages unless WriteDebug is set, and
 * reads prompted input, echoing password characters as asterisks.
 */
using System;
using System.Collections.Generic;

namespace RC15_Patcher
{
    public static class Log
    {
        /// <summary>
        /// Indexed by the numeric Severity value, so the order and count must match the enum: Debug
        /// is gray, Info white, Warning and GameTip yellow, Error red and Prompt green.
        /// </summary>
        private static readonly ConsoleColor[] Colors = new ConsoleColor[]
        {
            ConsoleColor.Gray,
            ConsoleColor.White,
            ConsoleColor.Yellow,
            ConsoleColor.Red,
            ConsoleColor.Green,
            ConsoleColor.Yellow,
        };
        public enum Severity
        {
            Debug,
            Info,
            Warning,
            Error,
            Prompt,
            GameTip
        }

        public static void Write(object data, Severity severity = Severity.Info, string source = null, bool newLine = true)
        {
            if (severity == Severity.Debug && !WriteDebug) return;
            Console.ForegroundColor = Colors[(int)severity];
            string str;
            if (String.IsNullOrEmpty(source))
            {
                str = $"{data}";
            }
            else
            {
                // With a source, a line reads like "Initialization |- Starting launcher...".
                str = $"{source} |- {data}";
            }
            if (newLine)
            {
                Console.WriteLine(str);
            }
            else
            {
                Console.Write(str);
            }
            // Resets to white, not to whatever color was in use before the call.
            Console.ForegroundColor = ConsoleColor.White;
        }
        public static string CaptureInput(object prompt, string source = null)
        {
            Write($"{prompt}", Severity.Prompt, source, false);
            // The prompt stays on the same line; ReadLine returns null once input has ended.
            return Console.ReadLine();
        }
        public static string CapturePassword(object prompt, string source = null)
        {
            Write($"{prompt}", Severity.Prompt, source, false);
            var builder = new List<char>();
            while (true)
            {
                // Keys are read without echo. Backspace removes the last character and erases its
                // star with "\b \b", and keys with no character, such as arrows, are ignored.
                // Enter ends input without printing a newline.
                var key = Console.ReadKey(true);
                if (key.Key == ConsoleKey.Enter) break;
                else if (key.Key == ConsoleKey.Backspace)
                {
                    if (builder.Count > 0)
                    {
                        builder.RemoveAt(builder.Count - 1);
                        Console.Write("\b \b");
                    }
                }
                else if (key.KeyChar != 0)
                {
                    builder.Add(key.KeyChar);
                    Console.Write("*");
                }
            }
            return String.Join("", builder);
        }

        /// <summary>
        /// Set by the -testing argument; DifferenceFile also reads it to stop drawing its progress
        /// line.
        /// </summary>
        public static bool WriteDebug = false;
    }
}
