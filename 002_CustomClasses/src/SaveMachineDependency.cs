/// <summary>
/// Carries the MachineModel given at construction in a public field.
/// </summary>
internal class SaveMachineDependency
{
    public MachineModel model;

    public SaveMachineDependency(MachineModel m)
    {
        model = m;
    }
}
