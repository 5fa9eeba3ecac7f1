/*
 * Measures a built machine once, in the constructor, from its cube bounds, driving seat, wheels
 * and rigidbody. It then expresses the rigidbody's live motion relative to those measurements.
 * Size, front distance, stability and the speed and steering limits are fixed after construction,
 * while Speed, SpeedProportion and SteerProportion read velocity on every call.
 */
using Svelto.DataStructures;
using UnityEngine;

internal sealed class MachinePhysicalData
{
    private Rigidbody _rb;

    private float MaxSpeed = 1.0f;
    private float MaxSteerAngle = 1.0f;
    private float MaxSafeSpeed;
    private float Stability = 1.0f;
    public float distanceToMachineFront { get; private set; }


    public Vector3 machineSize;

    internal MachinePhysicalData(GameObject root, InstantiatedCube drivingSeat, FasterList<Transform> allCubes, float maxSpeed, float maxTurningSpeed)
	{
		_rb = root.GetComponentInChildren<Rigidbody>();
        var wheels = root.GetComponentsInChildren<CubeWheel>();

        Vector3 cubesPosition = GridScaleUtility.GetCubeWorldPosition(root.transform, drivingSeat.gridPos, MachineScale.PlayerData);
        Vector3[] cubeMinMax = MachineUtility.GetMinAndMaxCubePos(allCubes);

        // Computes the per-axis extent of the cube positions. A zero or negative extent, such as a
        // machine one cube high along that axis, becomes 1 so later divisions stay finite.
        for (int i = 0; i < 3; ++i)
        {
            machineSize[i] = cubeMinMax[1][i] - cubeMinMax[0][i];
            machineSize[i] = (machineSize[i] <= 0f) ? 1 : machineSize[i];
        }

        // The front distance is the largest cube z minus the driving seat's world z.
        distanceToMachineFront = cubeMinMax[1].z - cubesPosition.z;
        var com = _rb.worldCenterOfMass;
        // Compares centre-of-mass height with half the machine height: com.y 1.5 with a height of
        // 3 gives 1.
        Stability = com.y * 2.0f / machineSize.y;

        MaxSafeSpeed = maxSpeed;

        MaxSteerAngle = maxTurningSpeed * Mathf.Deg2Rad;
        // A zero turning speed becomes 360, so SteerProportion never divides by zero.
        MaxSteerAngle = MaxSteerAngle == 0 ? 360f : MaxSteerAngle;

        // Top speed is the highest wheel maxRPM. With no wheels, or all at zero, it falls back to
        // the given max speed, or to 100000 if that is also zero.
        MaxSpeed = 0;
        foreach (var wheel in wheels)
        {
            MaxSpeed = Mathf.Max(wheel.maxRPM, MaxSpeed);
        }
        if (MaxSpeed == 0f)
        {
            if (MaxSafeSpeed == 0)
            {
                MaxSpeed = 100000;
            }
            else
            {
                MaxSpeed = MaxSafeSpeed;
            }
        }
    }

	public float Speed()
	{
		// Rotating world velocity by the inverse rotation expresses it in the rigidbody's frame,
		// where z is forward and negative when reversing.
		var speed =  Quaternion.Inverse(_rb.transform.rotation) * _rb.velocity;
		return speed.z;
	}

    public float SpeedProportion()
    {
        Vector3 speed = Quaternion.Inverse(_rb.transform.rotation) * _rb.velocity;

        // Below the safe speed the proportion is 0. Above it, 30 forward with a MaxSpeed of 40
        // gives 0.75.
        if (speed.z < MaxSafeSpeed)
            return 0;

        return speed.z / MaxSpeed;
    }

    public float SteerProportion()
    {
        // Divides the yaw rate magnitude by the steering limit.
        return Mathf.Abs(_rb.angularVelocity.y) / MaxSteerAngle;
    }

	private float GetMachineHeight(GameObject root)
	{
		var cubes = root.GetComponentsInChildren<CubeInstance>();
		float highestCube = 0;
		foreach (var cube in cubes)
		{
			highestCube = Mathf.Max(cube.transform.position.y, highestCube);
		}

		return highestCube;
	}

    public float StabilityProportion()
    {
        return Stability;
    }
}
