namespace Svelto.ServiceLayer
{
    /// <summary>
    /// Operation codes of the static-data web service; the values match WebServicesOperationCode.
    /// </summary>
    internal enum ClientMasterOperations : byte
    {
        GET_TECHTREE = 0,
        GET_GALAXY_CASH_PRICE_POINTS = 1,
        GET_CUBE_LIST = 2,
        GET_PLAYER_LEVEL_DATA = 3,
        GET_INCOME_SCALES = 5,
        LIST_TIER_POWER_LEVELS = 7,
    }
}
