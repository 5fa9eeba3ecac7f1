using UnityEngine;

/// <summary>
/// This script controls the player. The player is completely dumb. All input
/// parsing and behaviour is held remotely from this component.
/// 
/// Note that all input is taken in fixed update - so the function call to Move is inside Fixed time.
/// </summary>
[AddComponentMenu("Character/Character Controller")]
[RequireComponent(typeof(CharacterMotorEx))]
[RequireComponent(typeof(Rigidbody))]
public sealed class CharacterControllerEx : MonoBehaviour
{
    public float VelocityDecay = 1f;

    Rigidbody RB;

    Vector3 _initialPosition;

    void Awake()
    {
        RB = rigidbody;
        // Captured in Awake so Start can put the body back there after any other component's setup
        // has run.
        _initialPosition = RB.position;
    }

    void Start()
    {
        RB.position = _initialPosition; // We want this to be approximately aligned with the local space mothership.
    }

    public void Move(Vector3 moveDirection)
    {
        // moveDirection is a velocity scaled by the fixed step, so this belongs in FixedUpdate.
        // For example, (2,0,0) with a 0.02 s step moves 0.04 units.
        RB.MovePosition(transform.position + moveDirection * Time.fixedDeltaTime);
    }
}
