/*
 * An ArgumentException subtype whose constructor only passes its message to the base.
 */
using System;

namespace Svelto.ServiceLayer
{
	public class ServiceRequestFactoryArgumentException : ArgumentException
	{
		public ServiceRequestFactoryArgumentException(string message) : base(message)
		{
		}
	}
}
