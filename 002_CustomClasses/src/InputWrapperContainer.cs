/*
 * Maps each player id to its list of remote-client machine input wrappers; registering the same
 * player twice throws, and getting an unregistered player throws KeyNotFoundException.
 */
using System.Collections.Generic;

public class InputWrapperContainer
{
    private Dictionary<int, List<MachineInputWrapperRemoteClient>> _inputWrappers = new Dictionary<int, List<MachineInputWrapperRemoteClient>>();
	 
	public void RegisterInputWrappers(int player, List<MachineInputWrapperRemoteClient> inputWrappers)
	{
	    _inputWrappers.Add(player, inputWrappers);
	}
	 
	public void UnregisterInputWrappers(int player)
	{
        _inputWrappers.Remove(player);
	}
	 
	public List<MachineInputWrapperRemoteClient> GetInputWrappers(int player)
	{
		return _inputWrappers[player];
	}
}
