/// <summary>
/// Plain data holder with three public integer fields and no behaviour.
/// </summary>
internal class IncomeScalesPremiumFactorResponse
{
	public int bonusPercPremium;

	public int bonusPercBonusOtherPlayers;

	public int limitForNonPremiumPlayers;
}
