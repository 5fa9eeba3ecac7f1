/*
 * Destroys the GameObject named "PlayerInputListener_" plus the owner taken from a
 * PlayerIdDependency. Inject must run before Execute, and Execute does nothing if no object has
 * that name.
 */
using CustomClasses;
using Rewired;
using Svelto.Command;
using UnityEngine;


internal sealed class DestroyPlayerInputServerCommand: ICommand, IInjectableCommand
{
    private PlayerIdDependency _playerIdDependency;

    public ICommand Inject<T>(T dependency)
    {
        _playerIdDependency = dependency as PlayerIdDependency;
        return this;
    }

    public void Execute()
    {
        GameObject playerInputListener = GameObject.Find("PlayerInputListener_" + _playerIdDependency.owner);

        if (playerInputListener != null)
        {
            Object.Destroy(playerInputListener.gameObject);
        }
    }
}
