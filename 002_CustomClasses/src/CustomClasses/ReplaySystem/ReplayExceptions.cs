/*
 * Defines the exceptions the replay system throws, each only forwarding a message and optional
 * inner exception to its base. Incompatible, corrupted, corrupted-event and event errors all
 * derive from ReplayException, so one catch covers them, while ReplayHeaderException extends
 * InvalidFileHeaderException instead.
 */
using System;

namespace CustomClasses.ReplaySystem {
    /// <summary>
    /// Common base for replay errors; the two-argument constructor keeps the underlying cause as
    /// InnerException.
    /// </summary>
    internal class ReplayException : Exception {
        public ReplayException(string message) : base(message) { }

        public ReplayException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Derives from InvalidFileHeaderException rather than directly from ReplayException, so
    /// handlers for bad file headers in general can catch it.
    /// </summary>
    internal class ReplayHeaderException : InvalidFileHeaderException {
        public ReplayHeaderException(string message) : base(message) { }
        public ReplayHeaderException(string message, Exception innerException) : base(message, innerException) { }
    }


    internal class IncompatibleReplayException : ReplayException {
        public IncompatibleReplayException(string message) : base(message) { }
        public IncompatibleReplayException(string message, Exception innerException) : base(message, innerException) { }
    }


    internal class CorruptedReplayException : ReplayException {
        public CorruptedReplayException(string message) : base(message) { }
        public CorruptedReplayException(string message, Exception innerException) : base(message, innerException) { }
    }


    internal class CorruptedEventException : ReplayException {
        public CorruptedEventException(string message) : base(message) { }
        public CorruptedEventException(string message, Exception innerException) : base(message, innerException) { }
    }


    internal class ReplayEventException : ReplayException {
        public ReplayEventException(string message) : base(message) { }
        public ReplayEventException(string message, Exception innerException) : base(message, innerException) { }
    }
}
