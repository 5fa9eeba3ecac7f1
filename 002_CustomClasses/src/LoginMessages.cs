/// <summary>
/// A simple static class of messages being used in Cube to communicate messages between different classes for UI works.
/// </summary>
class LoginMessages
{
	/// <summary>
	/// Messages are matched by these strings, so senders and receivers must use the same value.
	/// </summary>
	public static string OpenRegistrationWindow = "OpenRegistrationWindow";
	public static string CancelRegistration = "CancelRegistration";
	public static string RegistrationClicked = "RegistrationClicked";
	public static string LoginClicked = "LoginClicked";
	public static string RecoverPassword = "RecoverPassword";
	public static string CheckAllFields = "CheckAllFields";
}
