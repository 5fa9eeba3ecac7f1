/*
 * Exposes the local player's transform, id and active state to the fusion shield engine as a
 * curable target. After injection it caches its transform and game object and records the player
 * id when the machine-built listener reports a registration. It also registers with the shield
 * engine when one was injected. GetPlayerId returns -1 until a registration arrives.
 */
using Framework.ES;
using Simulation;
using Svelto.IoC;
using UnityEngine;

public class CurableLocalPlayer : MonoBehaviour, IComponent, IInitialize, ICurable
{
    private Transform T;

    private GameObject GO;

    private int _playerId = -1;

    [Inject(true)]
    internal PlayerMachineBuiltListener playerMachineListener { private get; set; }

    [Inject(true)]
    internal AlliesFusionShieldEngine fusionShieldEngine { private get; set; }

    public void OnDependenciesInjected()
    {
        T = base.transform;
        GO = base.gameObject;
        playerMachineListener.OnPlayerRegisterred += HandleOnPlayerRegisterred;
        if (fusionShieldEngine != null)
        {
            fusionShieldEngine.Add(this);
        }
    }

    private void HandleOnPlayerRegisterred(int id)
    {
        _playerId = id;
    }

    public Transform GetTransform()
    {
        return T;
    }

    public int GetPlayerId()
    {
        return _playerId;
    }

    public bool IsActive()
    {
        return GO.activeInHierarchy && base.enabled;
    }
}
