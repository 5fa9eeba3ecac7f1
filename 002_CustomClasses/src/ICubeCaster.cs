/// <summary>
/// Contract for a cube caster. It exposes read-only placement checks and an Int3 displacement, a
/// settable changingCube flag, and SetGhostIntersects, which sets three intersection flags at once.
/// </summary>
internal interface ICubeCaster
{
    bool canPlace { get; }
    bool isEnoughSpace { get; }
    bool ghostIntersectsFloor { get; }
    bool outSideTheGrid { get; }
    bool axisAlligned { get; }
    Int3 displacement { get; }
    bool changingCube { get; set; }

    void SetGhostIntersects(bool cubes, bool floor, bool ghost);
}
