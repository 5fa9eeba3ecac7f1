using System;
using Framework.Tick;
using Svelto.IoC;
using Svelto.ServiceLayer;

/// <summary>
/// The player's premium subscription: how long it has left, loaded from the service and counted
/// down every tick, with events when it starts and runs out, and the premium income bonuses.
/// </summary>
internal sealed class PremiumMembership : IInitialize, ITickable
{
	TimeSpan _timeLeft = TimeSpan.Zero;

	[Inject(true)]
	internal IServiceRequestFactory serviceRequestFactory { private get; set; }

	public event Action<TimeSpan> onSubscriptionActivated;
	public event Action onSubscriptionExpired;

	public bool hasSubscription { get; private set; }

	public int premiumPercBonus { get; private set; }
	public int premiumPercBonusOtherPlayers { get; private set; }
	public int limitForNonPremiumPlayers { get; private set; }

	public void OnDependenciesInjected()
	{
		LoadPremiumUserState(false);

		ILoadIncomeScalesPremiumFactorRequest bonusRequest = serviceRequestFactory.Create<ILoadIncomeScalesPremiumFactorRequest>();
		bonusRequest.SetAnswer(new ServiceAnswer<IncomeScalesPremiumFactorResponse>(OnBonusesLoaded, ErrorWindow.ShowStandardErrorWindow));
		bonusRequest.Execute();
	}

	/// <summary>
	/// clearCache asks the service again instead of using the time loaded before.
	/// </summary>
	public void LoadPremiumUserState(bool clearCache)
	{
		ILoadPremiumDataRequest request = serviceRequestFactory.Create<ILoadPremiumDataRequest>();
		if (clearCache)
			request.ClearCache();
		request.SetAnswer(new ServiceAnswer<TimeSpan>(OnTimeLeftLoaded, ErrorWindow.ShowStandardErrorWindow));
		request.Execute();
	}

	public TimeSpan GetLeftTime()
	{
		return _timeLeft;
	}

	public void Tick(float deltaSec)
	{
		if (!hasSubscription)
			return;

		_timeLeft -= TimeSpan.FromSeconds(deltaSec);
		if (_timeLeft <= TimeSpan.Zero)
			SetTimeLeft(TimeSpan.Zero);
	}

	void OnTimeLeftLoaded(TimeSpan timeLeft)
	{
		SetTimeLeft(timeLeft);
	}

	void OnBonusesLoaded(IncomeScalesPremiumFactorResponse response)
	{
		premiumPercBonus = response.bonusPercPremium;
		premiumPercBonusOtherPlayers = response.bonusPercBonusOtherPlayers;
		limitForNonPremiumPlayers = response.limitForNonPremiumPlayers;
	}

	void SetTimeLeft(TimeSpan timeLeft)
	{
		bool wasActive = hasSubscription;
		_timeLeft = timeLeft;
		hasSubscription = timeLeft > TimeSpan.Zero;

		if (hasSubscription && !wasActive && onSubscriptionActivated != null)
			onSubscriptionActivated(timeLeft);
		else if (!hasSubscription && wasActive && onSubscriptionExpired != null)
			onSubscriptionExpired();
	}
}
