namespace Simulation.GUI
{
    interface IExitPlanetDialogController
    {
        /// <summary>
        /// Called when 'Exit' button is clicked
        /// </summary>
        void OnConfirmExit();
    }
}
