/*
 * Asks the injected platoon presenter to show the platoon panel.
 */
using Mothership;
using Svelto.Command;
using Svelto.IoC;

internal class ShowPlatoonPanelCommand : ICommand
{
    [Inject(true)] internal PlatoonPresenter platoonPresenter { private get; set; }

    public void Execute()
    {
        platoonPresenter.ShowPlatoonPanel();
    }
}
