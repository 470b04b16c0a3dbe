/*
 * Holds the relative request paths of an HTTP API as string constants; each begins with a slash,
 * so it can follow a base address without a trailing one, such as GlobalConfig.ApiURL.
 */
using System;

namespace BriveTec.Api
{
    public class ApiEndpoints
    {
        public const string Status= "/oper/query/status";
        public const string Preferences = "/oper/preferences";

        public const string OverlayRoutes = "/oper/query/overlayRoutes";
        public const string Tunnels = "/oper/query/tunnels";
        public const string Messages = "/oper/messages";
        public const string ClearMessages = "/oper/clear-messages";

        public const string Version = "/oper/query/version";

        /// <summary>
        /// Login and Logout sit outside the /oper prefix that every other path here shares.
        /// </summary>
        public const string Login = "/login";
        public const string Logout= "/logout";
    }
}
