/// <summary>
/// Saves, loads, deletes and reverts input remapping data, all without arguments.
/// </summary>
internal interface IInputRemappingSaveData
{
    void Save();
    void Load();
    void Delete();
    void Revert();
}
