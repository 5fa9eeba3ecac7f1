using UnityEngine;
using Svelto.Context;

public class RemoveComponentsOnDestroy : MonoBehaviour
{
    //need to inject the root context to remove the monobehaviours inside the root object
    public IUnityContext root;

    void OnDestroy()
    {
        //dispose monobehaviours
        MonoBehaviour[] monobehaviours= this.gameObject.GetComponentsInChildren<MonoBehaviour>(true);

        foreach(var monobehaviour in monobehaviours)
        {
            root.OnMonoBehaviourRemoved(monobehaviour);
        }
    }
}
