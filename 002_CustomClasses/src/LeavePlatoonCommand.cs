using Mothership;
using Svelto.Command;
using Svelto.IoC;

internal class LeavePlatoonCommand : ICommand
{
    [Inject(true)] internal PlatoonPresenter platoonPresenter { private get; set; }

    public void Execute()
    {
        platoonPresenter.LeavePlatoon();
    }
}
