/*
 * Groups cubes under a target type and a rigidbody, mapping each cube to an integer.
 */
using System;
using System.Collections.Generic;
using CustomClasses;
using UnityEngine;
using Random = UnityEngine.Random;

internal sealed class DestructionGroup
{
    public TargetType targetType;
    public Rigidbody RB;
    public Dictionary<InstantiatedCube, int> cubes = new Dictionary<InstantiatedCube, int>();
}
