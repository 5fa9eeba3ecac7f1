/*
 * Wraps MonoBehaviour creation so that each component not marked IDontInject is reported to the
 * IUnityContext root and gets a GameObjectDestroyedHandlerNew initialised with itself and the
 * root. The generic overload calls the supplied constructor first, while the other overload
 * processes an instance that already exists. Both return the same object they processed.
 */
namespace Svelto.Context
{
  public class ContextMonoBehaviourFactory : Svelto.IoC.IMonoBehaviourFactory
  {
    readonly IUnityContext _root;

    public ContextMonoBehaviourFactory(IUnityContext root)
    {
      _root = root;
    }

    public M Build<M>(System.Func<M> constructor) where M : UnityEngine.MonoBehaviour
    {
      var mb = constructor();
      // A component implementing IDontInject is returned untouched, with no notification and no
      // handler attached.
      if (mb is IDontInject == false)
      {
        _root.OnMonoBehaviourAdded(mb);
        //glue some composition root code to MonoBehaviours
        mb.gameObject.AddComponent<Unity.Internal.GameObjectDestroyedHandlerNew>().Init(mb, _root);
      }
      return mb;
    }

    public UnityEngine.MonoBehaviour Build(UnityEngine.MonoBehaviour mb)
    {
      if (mb is IDontInject == false)
      {
        _root.OnMonoBehaviourAdded(mb);
        //glue some composition root code to MonoBehaviours
        mb.gameObject.AddComponent<Unity.Internal.GameObjectDestroyedHandlerNew>().Init(mb, _root);
      }
      return mb;
    }
  }
}
