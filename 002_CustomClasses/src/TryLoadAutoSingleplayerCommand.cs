/*
 * On its first execution in the process, checks the command-line arguments for -autosp. If the
 * argument is present, it toggles the GUI to the practice mode screen; later executions do
 * nothing.
 */
using Svelto.Command;
using System;
using System.Linq;
using Svelto.IoC;

#pragma warning disable CS0649

internal sealed class TryLoadAutoSingleplayerCommand : ICommand
{
    private static bool _firstLoad = true;

#pragma warning disable CS0626
    [Inject(true)]
    internal GUIInputController gui { private get; set; }

    [Inject(true)]
    internal WorldSwitching worldSwitching { private get; set; }
#pragma warning restore CS0626

    public void Execute()
    {
        if (_firstLoad)
        {
            string[] args = Environment.GetCommandLineArgs();
            if (args.Contains("-autosp"))
            {
                Utility.Console.Log("First load and -autosp arg - loading singleplayer.");
                gui.ChangeScreenState(GuiScreens.PracticeMode, GuiInputType.Toggle);
            }
            // Cleared whether or not the argument was found, and the field is static, so the check
            // runs once per process.
            _firstLoad = false;
        }
    }
}
