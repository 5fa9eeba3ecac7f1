/// <summary>
/// Immutable record of one robot shop entry, with every field readonly and set only by the
/// constructor. _title fills robotName and _replacesGarage fills garageReplacement. The controller
/// reads price (checked against hard currency, where zero counts as free), index (sent to the buy
/// request), robotName, tier, featureURL and garageReplacement; the other fields are not read
/// there.
/// </summary>
internal sealed class RobotShopItem
{
    public readonly uint index;
    public readonly uint price;
    public readonly bool priceIsRP;
    public readonly string robotName;
    public readonly string descriptionA;
    public readonly string descriptionB;
    public readonly uint tier;
    public readonly uint cpu;
    public readonly string spriteName;
    public readonly string spriteAtlasName;
    public readonly string premiumPackIndex;
    public readonly string stripDescription;
    public readonly string featureMsg;
    public readonly string featureURL;
    public readonly bool garageReplacement;

    public RobotShopItem(uint _index,
        uint _price,
        bool _priceIsRP,
        string _title,
        string _descriptionA,
        string _descriptionB,
        uint _tier,
        uint _cpu,
        string _spriteName,
        string _spriteAtlasName,
        string _premiumPackIndex,
        string _stripDescription,
        string _featureMsg,
        string _featureURL,
        bool _replacesGarage)
    {
        index = _index;
        price = _price;
        priceIsRP = _priceIsRP;
        robotName = _title;
        descriptionA = _descriptionA;
        descriptionB = _descriptionB;
        tier = _tier;
        cpu = _cpu;
        spriteName = _spriteName;
        spriteAtlasName = _spriteAtlasName;
        premiumPackIndex = _premiumPackIndex;
        stripDescription = _stripDescription;
        featureMsg = _featureMsg;
        featureURL = _featureURL;
        garageReplacement = _replacesGarage;
    }
}
