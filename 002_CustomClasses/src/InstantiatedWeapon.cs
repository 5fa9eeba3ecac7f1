/// <summary>
/// Base description of a weapon's range, splash range, maximum damage and category, all fixed in
/// the constructor and read through virtual getters that subclasses may override. isMegaBot is a
/// plain flag set after construction. GetWeaponType resolves a cube id to its category by casting
/// it to CubeTypeID and looking it up in the given catalog.
/// </summary>
abstract class InstantiatedWeapon
{
    protected float _maxRange = 0.0f;
    protected float _maxSplashRange = 0.0f;
    protected int _maxDamageInflicted = 0;

    private bool _isMegaBot;

    public WeaponCategory weaponType { get; private set; }

    public bool isMegaBot
    {
        get { return _isMegaBot; }
        set { _isMegaBot = value; }
    }

    public InstantiatedWeapon(float maxRange, float maxSplashRange, int maxDamageInflicted, WeaponCategory _weaponType)
    {
        _maxRange = maxRange;
        _maxSplashRange = maxSplashRange;
        _maxDamageInflicted = maxDamageInflicted;
        weaponType = _weaponType;
    }

    public virtual float GetMaxRange()
    {
        return _maxRange;
    }

    public virtual int GetMaxDamageInflicted()
    {
        return _maxDamageInflicted;
    }

    public virtual float GetMaxSplashRange()
    {
	    return _maxSplashRange;
    }

    public static WeaponCategory GetWeaponType(uint cubeId, CubeCatalog cubeCatalog)
    {
        CubeTypeData cubeTypeData = cubeCatalog.CubeTypeDataOf((CubeTypeID) cubeId);
        return cubeTypeData.cubeData.weaponCategory;
    }    
}
