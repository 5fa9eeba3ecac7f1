using System;

namespace Framework.ES
{
    public class FrameworkExceptionDeinitialization : Exception
    {
        public FrameworkExceptionDeinitialization(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
