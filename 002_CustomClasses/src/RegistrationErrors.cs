/// <summary>
/// Holds a fixed user message confirming that password reset instructions were emailed.
/// </summary>
static class RegistrationErrors
{
    public static readonly string EmailSent = "An email with instructions on how to reset your password has been sent to you";
}
