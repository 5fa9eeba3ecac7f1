using Svelto.ServiceLayer;
using Xunit;

public class SveltoServiceRequestFactoryTests
{
	public interface IRequest { }
	public class Request : IRequest, IServiceRequest<string> { public string dependency; public void Inject(string d) { dependency = d; } }
	public class OtherRequest : IRequest { }

	class Factory : ServiceRequestFactory
	{
		public Factory(bool withDependency)
		{
			AddRelation<IRequest, OtherRequest>();
			if (withDependency)
				AddRelation<IRequest, Request, string>();
		}
	}

	[Fact]
	public void CreateMakesTheLastRelatedClass()
	{
		Assert.IsType<OtherRequest>(new Factory(false).Create<IRequest>());
		Assert.IsType<Request>(new Factory(true).Create<IRequest>());
	}

	[Fact]
	public void CreateInjectsTheRelatedDependencyType()
	{
		var factory = new Factory(true);

		Assert.Equal("x", ((Request)factory.Create<IRequest, string>("x")).dependency);
		Assert.Throws<ServiceRequestFactoryArgumentException>(() => factory.Create<IRequest, int>(1));
	}

	[Fact]
	public void CreateOfAnUnrelatedInterfaceThrows()
	{
		Assert.Throws<ServiceRequestFactoryArgumentException>(() => new Factory(true).Create<IServiceRequest>());
	}
}
