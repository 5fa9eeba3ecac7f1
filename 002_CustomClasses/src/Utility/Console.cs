/*
 * Writes timestamped log lines to standard output, each tagged by level. The LogCallback event
 * receives each message without timestamp or tag, together with its ConsoleLogType. Every writer
 * rebuilds one shared StringBuilder that always starts with "[", so each line replaces the
 * previous one in the same buffer. The DEBUG methods have empty bodies and are conditional, so
 * calls to them compile away unless DEBUG or DPRINT is defined.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Utility
{
	public static class Console
    {
        /// <summary>
        /// Gives hour, minute, second and ten-thousandths of a second, for example 14:03:27:0512,
        /// which is 13 characters.
        /// </summary>
        const string DateFormat = "HH':'mm':'ss:ffff";
        const string LogTag = "] [LOG] --> ";
        const string WarningTag = "] [WARN] ------> ";
        const string SystemTag = "] [LOG] =======>> ";
        const string ErrorTag = "] [ERROR] -!!!!!!-> ";
        const string StackTag = "] [STACK] =-=-=-=>> ";
        
		public delegate void OnLog(string txt, ConsoleLogType logType);

		public static event OnLog LogCallback;
		internal static bool ShowNonExceptionStackLogging = true;

        /// <summary>
        /// Holds "[" at index 0 between calls, and only that character carries over from one
        /// message to the next.
        /// </summary>
        static StringBuilder _stringBuilder = new StringBuilder("[", 256);

        public static void Log(object txt) 
		{
			// Calls ToString on txt, so a null argument throws NullReferenceException.
			Log(txt.ToString ());
		}

		public static void Log(string txt)
		{
            string date = GetDateText();
			// Inserting after "[" and then cutting the length to date.Length + 1 drops the
			// previous message. With a 13-character date the buffer becomes "[14:03:27:0512", 14
			// characters, before the tag and text are appended.
			_stringBuilder.Insert(1, date);
			_stringBuilder.Length = date.Length + 1;
			_stringBuilder.Append(LogTag).Append(txt);

			System.Console.WriteLine(_stringBuilder.ToString());

			// Subscribers get the bare text, with no timestamp or tag.
			LogCallback?.Invoke(txt, ConsoleLogType.Log);
		}

		/// <summary>
		/// The Conditional attributes remove calls to this method at compile time unless DEBUG or
		/// DPRINT is defined where it is called.
		/// </summary>
		[Conditional ("DEBUG"), Conditional ("DPRINT")]
        internal static void LogDEBUG (object txt)
        {
        }

		[Conditional("DEBUG"), Conditional("DPRINT")]
		internal static void LogDEBUG(string txt)
		{
		}

		public static void LogWarning (object txt)
		{
			LogWarning (txt.ToString());
		}

		public static void LogWarning(string txt)
		{
            string date = GetDateText();
            _stringBuilder.Insert(1, date);
            _stringBuilder.Length = date.Length + 1;
            _stringBuilder.Append(WarningTag).Append(txt);

            System.Console.WriteLine(_stringBuilder.ToString());

			LogCallback?.Invoke(txt, ConsoleLogType.Warning);
		}

		[Conditional ("DEBUG"), Conditional ("DPRINT")]
        internal static void LogWarningDEBUG (object txt)
        {
        }

		[Conditional("DEBUG"), Conditional("DPRINT")]
		internal static void LogWarningDEBUG(string txt)
		{
        }

		[Conditional ("DEBUG"), Conditional ("DPRINT")]
		public static void LogStackTraceDEBUG(string additionalMessage)
		{
		}

		public static void LogError (Exception e)
		{
            string date = GetDateText();
            _stringBuilder.Insert(1, date);
            _stringBuilder.Length = date.Length + 1;
            string exceptionTxt = e.ToString();
            // AppendLine ends the line after the exception text, unlike the string overloads. The
            // callback gets e.ToString() typed as Exception.
            _stringBuilder.Append(ErrorTag).AppendLine(exceptionTxt);

            System.Console.WriteLine(_stringBuilder.ToString());

			LogCallback?.Invoke(exceptionTxt, ConsoleLogType.Exception);
		}

		public static void LogError(string txt)
		{
            string date = GetDateText();
            _stringBuilder.Insert(1, date);
            _stringBuilder.Length = date.Length + 1;
            _stringBuilder.Append(ErrorTag).Append(txt);

            System.Console.WriteLine(_stringBuilder.ToString());

			LogCallback?.Invoke(txt, ConsoleLogType.Error);
		}

		public static void SystemLog(string txt)
		{
            string date = GetDateText();
            _stringBuilder.Insert(1, date);
            _stringBuilder.Length = date.Length + 1;
            _stringBuilder.Append(SystemTag).Append(txt);

            System.Console.WriteLine(_stringBuilder.ToString());

			LogCallback?.Invoke(txt, ConsoleLogType.System);
		}

		public static void LogStackTrace(string additionalMessage)
		{
            string date = GetDateText();
            _stringBuilder.Insert(1, date);
            _stringBuilder.Length = date.Length + 1;

            var stack = Environment.StackTrace;

            // Both branches write the same console line with the message and the stack. The flag
            // only decides whether the callback gets the message alone (false) or the message, a
            // newline and the stack (true).
            if(!ShowNonExceptionStackLogging)
            {
                _stringBuilder.Append(StackTag).AppendLine(additionalMessage).AppendLine(stack);
                LogCallback?.Invoke(additionalMessage, ConsoleLogType.Stack);
            } else
            {
                _stringBuilder.Append(StackTag).AppendLine(additionalMessage).AppendLine(stack);
                LogCallback?.Invoke(FastConcatUtility.FastConcat(additionalMessage, "\n", stack), ConsoleLogType.Stack);
            }

            System.Console.WriteLine(_stringBuilder.ToString());
        }

        static string GetDateText()
        {
            // Uses the local time of day.
            return DateTime.Now.ToString(DateFormat);
        }
    }
}
