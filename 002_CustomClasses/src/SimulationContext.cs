
/// <summary>
/// Unity context for the simulation. After the base Awake, it finds the first Fabric group named
/// Gameplay and reassigns audio priorities: the group gets 16 and each child audio component gets
/// 3. The exceptions are VO_PC_UAttack, which gets 1, and the two destroyed voice-over components,
/// which get 2. Only the first matching group is changed.
/// </summary>
internal sealed class SimulationContext : UnityContext<MainSimulation>
{
    protected override void Awake()
    {
        base.Awake();
        Fabric.GroupComponent[] groups = UnityEngine.Object.FindObjectsOfType<Fabric.GroupComponent>();
        foreach (Fabric.GroupComponent group in groups)
        {
            if (group.gameObject.name == "Gameplay")
            {
                FixGameplayVO(group);
                break;
            }
        }
    }

    private void FixGameplayVO(Fabric.GroupComponent group)
    {
        group.Priority = 16;
        Fabric.AudioComponent[] audioComponents = group.GetComponentsInChildren<Fabric.AudioComponent>();
        foreach (Fabric.AudioComponent audioComponent in audioComponents)
        {
            string goName = audioComponent.gameObject.name;
            audioComponent.Priority = 3;
            if (goName == "VO_PC_UAttack")
            {
                audioComponent.Priority = 1;
            }
            else if (goName == "VO_PC_NDestroyed" || goName == "VO_EPC_NDestroyed")
            {
                audioComponent.Priority = 2;
            }
        }
    }
}
