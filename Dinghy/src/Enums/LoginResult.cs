/*
 * A six-member enum of login outcomes, ending with Error.
 */
namespace Dinghy.Enums
{
    public enum LoginResult
    {
        NotAuthenticated,
        NotLinkedToMarketUser,
        NotLinkedToTorlatro,
        AuthenticatedNewUser,
        AuthenticatedReturningUser,
        Error
    }
}
