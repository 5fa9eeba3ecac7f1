using System;
using Framework.ES;
using Framework.Tick;

/// <summary>
/// Hands every input component to the input plugins, and lets each plugin read the input once a
/// frame while input is enabled.
/// </summary>
internal sealed class InputEngine : IEngine, ITickable
{
	readonly InputController _inputController;
	readonly IInputPlugin[] _plugins;

	public InputEngine(InputController inputController, IInputPlugin[] plugins)
	{
		_inputController = inputController;
		_plugins = plugins;
	}

	public Type[] AcceptedComponents()
	{
		return new Type[] { typeof(IInputComponent) };
	}

	public void Add(IComponent component)
	{
		IInputComponent inputComponent = component as IInputComponent;
		if (inputComponent == null)
			return;

		for (int i = 0; i < _plugins.Length; i++)
			_plugins[i].RegisterComponent(inputComponent);
	}

	public void Remove(IComponent component)
	{
		IInputComponent inputComponent = component as IInputComponent;
		if (inputComponent == null)
			return;

		for (int i = 0; i < _plugins.Length; i++)
			_plugins[i].UnregisterComponent(inputComponent);
	}

	public void Tick(float deltaSec)
	{
		if (!_inputController.Enabled)
			return;

		for (int i = 0; i < _plugins.Length; i++)
			_plugins[i].Execute();
	}
}
