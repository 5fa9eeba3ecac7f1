using System;
using PlayerIOClient;
using Svelto.IoC;

/// <summary>
/// Listens on every server connection for the maintenance notice. While logging in the notice is
/// handed to the login screen; later it closes the open screen and shows the notice.
/// </summary>
internal sealed class MaintenanceMode
{
	public static readonly MaintenanceMode Instance = new MaintenanceMode();

	bool _inLogin;
	Action<string> _onMaintenanceInLogin;
	GUIInputController _guiInputController;

	public bool isMaintenance { get; private set; }

	MaintenanceMode()
	{
	}

	public void Init(IGameObjectFactory gameObjectFactory, GUIInputController guiInputController)
	{
		_guiInputController = guiInputController;
	}

	public void SetInLogin(bool inLogin, Action<string> onMaintenance)
	{
		_inLogin = inLogin;
		_onMaintenanceInLogin = onMaintenance;
	}

	public void SetupNewConnection(Connection connection)
	{
		connection.AddOnMessage(OnMessage);
	}

	void OnMessage(object sender, Message message)
	{
		if (message.Type != WebServices.MaintenanceMode)
			return;

		string body = message.Count > 0 ? message.GetString(0) : string.Empty;
		MainThreadCaller.Instance.PushAction(() => EnterMaintenance(body));
	}

	void EnterMaintenance(string body)
	{
		isMaintenance = true;

		if (_inLogin)
		{
			if (_onMaintenanceInLogin != null)
				_onMaintenanceInLogin(body);
			return;
		}

		if (_guiInputController != null)
			_guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Hide);
		ErrorWindow.ShowErrorWindow(new GenericErrorData("MAINTENANCE", body, "QUIT", UnityEngine.Application.Quit));
	}
}
