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
                    InputCharacterData state = input.latestState;
                    wrapper.horizontalAxis = state[CharacterInputAxis.HORIZONTAL];
                    wrapper.forwardAxis = state[CharacterInputAxis.VERTICAL];
                    wrapper.moveUpwards = state[CharacterInputAxis.JUMP] > 0f;
                    wrapper.moveDown = state[CharacterInputAxis.CROUCH] > 0f;
                    wrapper.mouseX = state[CharacterInputAxis.MOUSE_X];
                    wrapper.mouseY = state[CharacterInputAxis.MOUSE_Y];
                    wrapper.fire1 = state[CharacterInputAxis.FIRE_1];
                    wrapper.fire2 = state[CharacterInputAxis.FIRE_2];
                    wrapper.toggleLight = state[CharacterInputAxis.TOGGLE_LIGHT] > 0f;
                    wrapper.pulseAR |= input.updateState.pulseAR;
                }
            }
        }
    }
}
