/*
 * Command that forwards a platoon invite for the user name given at construction to the injected
 * platoon presenter.
 */
using Mothership;
using Svelto.Command;
using Svelto.IoC;

class SendPlatoonInviteCommand : ICommand {
	[Inject]
	internal PlatoonPresenter platoonPresenter { private get; set; }

	readonly string _user;

	public SendPlatoonInviteCommand(string user) {
		_user = user;
	}

	public void Execute() {
		platoonPresenter.SendPlatoonInvite(_user);
	}
}
