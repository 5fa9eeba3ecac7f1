/*
 * Defines an exception for an invalid file header, offering the usual Exception constructors, each
 * passing its arguments unchanged to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace CustomClasses
{
    public class InvalidFileHeaderException : Exception
    {
        /// <summary>
        /// Rebuilds the exception from serialized data during deserialization.
        /// </summary>
        protected InvalidFileHeaderException(SerializationInfo information, StreamingContext context) : base(information, context)
        {
        }

        public InvalidFileHeaderException()
        {
        }

        public InvalidFileHeaderException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as the inner exception.
        /// </summary>
        public InvalidFileHeaderException(string message, Exception exception) : base(message, exception)
        {
        }
    }
}
