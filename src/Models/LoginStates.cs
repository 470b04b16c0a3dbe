/*
 * Defines login-state display strings as constants, including the intermediate "Logout in
 * progress".
 */
namespace BriveTec.Models
{
    public class LoginStates
    {
        public const string Login = "Login";
        public const string LogoutInProgress= "Logout in progress";
        public const string Logout = "Logout";
        public const string Offline = "Offline";
    }
}
