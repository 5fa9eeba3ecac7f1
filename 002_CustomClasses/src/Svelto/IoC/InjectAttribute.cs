using System;

namespace Svelto.IoC
{
	/// <summary>
	/// Marks a field or property the container fills with what its context bound; one the context
	/// did not bind is left as it is, optional or not.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class InjectAttribute : Attribute
	{
		public bool optional;

		public bool Optional { get { return optional; } set { optional = value; } }

		public bool isStrict { get; private set; }

		public bool runOnHeavyThread { get; private set; }

		public bool UserRegistrationForInjection { get; set; }

		public InjectAttribute(bool optional = false, bool isStrict = false, bool runOnHeavyThread = false)
		{
			this.optional = optional;
			this.isStrict = isStrict;
			this.runOnHeavyThread = runOnHeavyThread;
		}
	}
}
