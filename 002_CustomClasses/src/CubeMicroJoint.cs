using UnityEngine;

public sealed class CubeMicroJoint : MonoBehaviour
{
    private void Start()
    {
        // Find the parent transform with an attatched rigidbody, connect this hinge to that
        Rigidbody connectedBody = GetConnectedRB(transform.parent);
        _hingeJoint = hingeJoint;
        FindMainCube();
        _hingeJoint.connectedBody = connectedBody;
        
        // because the object being attached to also has a hinge joint, there are 2 hinges connected to the same body
        // so this finds the root object, and parents itself to it, so it won't interfere with the other hinge
        var machineRoot = GameUtility.GetMachineRoot(transform.parent);
        if (machineRoot != null)
        {
            transform.parent = machineRoot.transform;
        }
    }

    /// <summary>
    /// Searches t and its ancestors. Returns null if none has a rigidbody, which leaves the hinge
    /// anchored to the world.
    /// </summary>
    private Rigidbody GetConnectedRB(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            if (t.rigidbody != null)
            {
                return t.rigidbody;
            }
        }
        return null;
    }

    private void FindMainCube()
    {
        // Takes the nearest CubeInstance, starting at this transform, and stops at the first one
        // found.
        for (Transform t = transform; t != null && _mainCube == null; t = t.parent)
        {
            _mainCube = t.GetComponent<CubeInstance>();
        }
    }

    private CubeInstance _mainCube;
    private HingeJoint _hingeJoint;
}
