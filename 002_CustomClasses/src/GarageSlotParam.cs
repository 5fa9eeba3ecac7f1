/// <summary>
/// The garage slot a robot request is about.
/// </summary>
internal sealed class GarageSlotParam
{
	public readonly uint garageSlot;

	public GarageSlotParam(uint _garageSlot)
	{
		garageSlot = _garageSlot;
	}
}
