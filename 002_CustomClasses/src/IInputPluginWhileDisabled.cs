/// <summary>
/// Offers a separate execute call for use while the plugin is disabled.
/// </summary>
internal interface IInputPluginWhileDisabled
{
    void ExecuteWhileDisabled();
}
