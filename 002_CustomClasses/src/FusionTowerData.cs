using System;
using System.Collections.Generic;
using Framework.ES;
using UnityEngine;

public sealed class FusionTowerData : MonoBehaviour, IComponent
{
    public event Action<IComponent> OnReady = delegate { };

    [NonSerialized]
    public Transform topTower;
    [NonSerialized]
    public Transform rightTower;
    [NonSerialized]
    public Transform botTower;
    [NonSerialized]
    public Transform leftTower;

    /// <summary>
    /// Positions are read once, so towers moved later keep their labels.
    /// </summary>
    void Start()
    {
        AssignPositions();
        OnReady(this);
    }

    /// <summary>
    /// Each direction re-sorts the direct children. With one child all four fields point at it;
    /// with none, indexing [0] throws.
    /// </summary>
    void AssignPositions()
    {
        List<Transform> opticsList = new List<Transform>();
        foreach (Transform tower in transform)
            opticsList.Add(tower);

        //Find the topmost tower based on Z
        opticsList.Sort((a, b) => b.position.z.CompareTo(a.position.z));
        topTower = opticsList[0];

        //Find the rightmost tower based on X
        opticsList.Sort((a, b) => b.position.x.CompareTo(a.position.x));
        rightTower = opticsList[0];

        //Find the bottommost tower based on Z
        opticsList.Sort((a, b) => a.position.z.CompareTo(b.position.z));
        botTower = opticsList[0];

        //Find the leftmost tower based on X
        opticsList.Sort((a, b) => a.position.x.CompareTo(b.position.x));
        leftTower = opticsList[0];
    }
}
