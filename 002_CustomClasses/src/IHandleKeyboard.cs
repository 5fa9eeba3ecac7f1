/*
 * Input component that receives a dictionary mapping each KeyCode to a bool.
 */
using System.Collections.Generic;
using Framework.ES;
using UnityEngine;

internal interface IHandleKeyboard : IComponent, IInputComponent
{
    void HandleKeyboard(Dictionary<KeyCode, bool> data);
}
