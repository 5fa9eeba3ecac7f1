// Stand-in for the DesignByContract precondition helper: a failed Require throws.
using System;

namespace DesignByContract
{
	public static class Check
	{
		public static void Require(bool assertion, string message)
		{
			if (!assertion)
				throw new PreconditionException(message);
		}
	}

	public class PreconditionException : Exception
	{
		public PreconditionException(string message) : base("Precondition failed: " + message)
		{
		}
	}
}
