/*
 * On Start, gathers every component on this object and its active children that implements IPeer,
 * and introduces each one to this component's own PeersLinker.
 */
using Framework.Communication.PeersLinker;
using UnityEngine;

public class PeerLinkerComponent : MonoBehaviour
{
    private readonly PeersLinker _linker = new PeersLinker();

    void Start()
    {
        SetupPeers();       
    }

    private void SetupPeers()
    {
        var components = GetComponentsInChildren<Component>();
        foreach (var comp in components)
        {
            if (comp is IPeer)
            {
                _linker.Introduce(comp as IPeer);
            }
        }
    }
}
