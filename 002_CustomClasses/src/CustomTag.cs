/*
 * Registers its game object with the tag system under the serialized tag once. This happens when
 * dependencies are injected or, failing that, in Start through the static instance. The object is
 * unregistered on destroy.
 */
using Svelto.IoC;
using UnityEngine;

#pragma warning disable CS0649

[DisallowMultipleComponent]
public class CustomTag : MonoBehaviour, IInitialize
{
    [SerializeField]
    private CustomTagEnum _tag;

    public CustomTagEnum Tag { get { return _tag; } internal set { _tag = value; } }

    private bool _registered;

#pragma warning disable CS0626
    [Inject(true)]
    internal CustomTags tagSystem { private get; set; }
#pragma warning restore CS0626

    public void OnDependenciesInjected()
	{
		if (!_registered) //if not already Registered
		{
			tagSystem.Register(gameObject, _tag);
            _registered = true;
		}
	}

    //fallback
    private void Start()
    {
        // _registered keeps the two paths from registering twice; OnDestroy unregisters whenever
        // tagSystem was set by either path.
        if (_registered == false && CustomTags.Instance != null)
        {
            tagSystem = CustomTags.Instance;
            tagSystem.Register(gameObject, _tag);
            _registered = true;
        }
    }

    private void OnDestroy()
    {
        if (tagSystem != null)
        {
            tagSystem.Unregister(gameObject);
        }
    }
}
