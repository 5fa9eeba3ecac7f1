/// <summary>
/// The simulation's weapon engine, bound so a mock can replace it.
/// </summary>
internal interface IWeaponEngine
{
}
