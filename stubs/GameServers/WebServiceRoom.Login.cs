// The login's commands of the web-service stand-in.
namespace GameServers
{
	partial class WebServiceRoom
	{
		object[] GetGameVersion()
		{
			return new object[] { Data("GetGameVersion").GetInt32() };
		}

		// Never in maintenance here.
		object[] CheckMaintenanceMode()
		{
			return new object[] { true, string.Empty };
		}

		// The join key, no removed cubes, no special reward.
		object[] ValidateUser()
		{
			return new object[] { User, false, string.Empty, string.Empty };
		}
	}
}
