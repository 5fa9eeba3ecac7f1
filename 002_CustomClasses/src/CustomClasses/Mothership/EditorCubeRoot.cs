/*
 * Unity component that tags a cube with its type and category, and hands itself to a character
 * motor's noclip update once a motor is assigned and on each later enable.
 */
using UnityEngine;


namespace CustomClasses.Mothership
{
    internal class EditorCubeRoot : MonoBehaviour
    {
        public CubeTypeID cubeId;
        public CubeCategory category;
        CharacterMotorEx _characterMotor;

        internal void InitCharacter(CharacterMotorEx character)
        {
            _characterMotor = character;
            // Runs the update at once, because OnEnable may already have run while the motor was
            // still null.
            OnEnable();
        }

        void OnEnable()
        {
            if (_characterMotor != null)
            {
                _characterMotor.UpdateCubeNoclip(this);
            }
        }
    }
}
