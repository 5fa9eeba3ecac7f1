using System;

namespace Svelto.IoC
{
	/// <summary>
	/// Creates the objects of one binding. A single provider's object is built once and shared.
	/// </summary>
	public interface IProvider
	{
		Type contract { get; }
		bool single { get; }

		object Create(Type containerContract);
	}

	public interface IProvider<T> : IProvider
	{
	}
}
