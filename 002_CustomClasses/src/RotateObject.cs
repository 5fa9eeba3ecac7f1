using UnityEngine;

public class RotateObject : MonoBehaviour, IDontInject
{
    // Mars is the main home world and gets the planet rotator component instead
    private void Start()
    {
        // Only an object named exactly "MarsSurface" switches to PlanetRotatorV2, at 1.2 times the
        // speed: (0,10,0) becomes (0,12,0).
        if (gameObject.name == "MarsSurface")
        {
            gameObject.AddComponent<CustomClasses.Mothership.PlanetRotatorV2>().rotationVector = rotationVector * 1.2f;
            // Destroy is deferred to the end of the frame, so Update below still runs once.
            Destroy(this);  //Remove this script for optimisation reasons)
        }
    }

    public Vector3 rotationVector;

    // Update is called once per frame
    void Update ()
    {
        float deltaTime = Time.deltaTime;
        // Scaling by deltaTime makes rotationVector degrees per second on each axis.
        transform.Rotate(rotationVector * deltaTime);
    }
}
