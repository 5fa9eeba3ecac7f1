using System.Collections.Generic;
using Svelto.ServiceLayer;
using Xunit;

// A typed code goes to the server as a serial key or as a promo code.
public class SerialKeyTests
{
	class Request : IApplySerialKeyRequest, IApplyPromoCodeRequest
	{
		public void Execute() { }
		public void Inject(string dependency) { }
		public IServiceRequest SetAnswer(IServiceAnswer<ApplySerialKeyAnswer> answer) => this;
		public IServiceRequest SetAnswer(IServiceAnswer answer) => this;
	}

	class Factory : IServiceRequestFactory
	{
		public readonly List<string> sent = new List<string>();
		public T Create<T>() => throw new System.NotSupportedException();
		public T Create<T, D>(D dependency)
		{
			sent.Add((typeof(T) == typeof(IApplySerialKeyRequest) ? "serial " : "promo ") + dependency);
			return (T)(object)new Request();
		}
	}

	[Fact]
	public void KeysOfFourGroupsOfFourAreSerialsAndTheRestPromoCodes()
	{
		var factory = new Factory();
		var manager = new SerialKeyManager { serviceFactory = factory };

		foreach (string code in new[] { "abcd-1234-efgh-5678", "XY-ABCD-1234-EFGH-5678", "Summer2015", "ABCD-1234-EFGH-567", "" })
			manager.ApplySerialOrPromo(code);

		Assert.Equal(new[] { "serial ABCD-1234-EFGH-5678", "serial XY-ABCD-1234-EFGH-5678", "promo Summer2015", "promo ABCD-1234-EFGH-567", "promo " }, factory.sent);
	}
}
