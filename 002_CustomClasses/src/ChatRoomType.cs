internal enum ChatRoomType : int
{
    Mothership = 0,
    Simulation = 1,
    SimulationTeam = 2,
    Platoon = 3,
    Friend = 4,
    /// <summary>
    /// Num equals the number of room types before it.
    /// </summary>
    Num = 5,
}
