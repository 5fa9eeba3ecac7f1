using System.Collections.Generic;

namespace Simulation
{
    /// <summary>
    /// Hands the input the server relays for each remote player to that player's input wrappers,
    /// one per rigidbody of the robot.
    /// </summary>
    internal sealed class NetworkInputRecievedManager
    {
        readonly Dictionary<int, List<MachineInputWrapperRemoteClient>> _wrappers = new Dictionary<int, List<MachineInputWrapperRemoteClient>>();

        public void RegisterUsersInputWrapper(int playerId, MachineInputWrapperRemoteClient wrapper)
        {
            List<MachineInputWrapperRemoteClient> wrappers;
            if (!_wrappers.TryGetValue(playerId, out wrappers))
            {
                wrappers = new List<MachineInputWrapperRemoteClient>();
                _wrappers.Add(playerId, wrappers);
            }
            wrappers.Add(wrapper);
        }

        public void InputReceived(MultiPlayerInputChangedDependency dependency)
        {
            foreach (PlayerInputChangedDependency input in dependency.players)
            {
                List<MachineInputWrapperRemoteClient> wrappers;
                if (!_wrappers.TryGetValue(input.owner, out wrappers))
                    continue;

                for (int i = wrappers.Count - 1; i >= 0; i--)
                {
                    MachineInputWrapperRemoteClient wrapper = wrappers[i];
                    // A wrapper whose robot was destroyed is dropped.
                    if (wrapper == null)
                    {
                        wrappers.RemoveAt(i);
                        continue;
                    }
                    wrapper.horizontalAxis = input.latestState.horizontalAxis;
                    wrapper.forwardAxis = input.latestState.forwardAxis;
                    wrapper.moveUpwards = input.latestState.moveUpwards;
                    wrapper.moveDown = input.latestState.moveDown;
                    wrapper.mouseX = input.latestState.mouseX;
                    wrapper.mouseY = input.latestState.mouseY;
                    wrapper.fire1 = input.latestState.fire1;
                    wrapper.fire2 = input.latestState.fire2;
                    wrapper.toggleLight = input.latestState.toggleLight;
                    // A pulse is kept until the robot reads and clears it.
                    wrapper.pulseAR |= input.updateState.pulseAR;
                }
            }
        }
    }
}
