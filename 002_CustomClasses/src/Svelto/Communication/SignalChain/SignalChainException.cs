/*
 * Exception type for signal chain failures that carries a message and the exception that caused
 * it.
 */
using System;
using Svelto.Communication.SignalChain;

namespace Svelto.Communication.SignalChain
{
  public class SignalChainException : Exception
  {
    public SignalChainException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
