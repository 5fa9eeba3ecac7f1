using System;

namespace Framework.ES
{
    public class FrameworkExceptionInitialization : Exception
    {
        public FrameworkExceptionInitialization(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
