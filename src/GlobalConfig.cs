/*
 * Gathers fixed settings as constants: the local API base address, the cookie file name, #RRGGBB
 * colour codes, display and service names, and the file names of two bundled executables.
 */
namespace BriveTec
{
    class GlobalConfig
    {
        public const string ApiURL = "http://localhost:9091";
        public const string LoginURL = "";
        public const string LogoutURL = "";
        /// <summary>
        /// Helper.GetCookieFilePath resolves this name next to the executing assembly.
        /// </summary>
        public const string CookieFileName = "Cookie.dat";
        public const string PinkColorCode = "#FFD2D2";
        public const string DarkPinkColorCode = "#F45858";
        public const string GreenColorCode = "#D4F3DE";
        public const string DarkGreenColorCode = "#62C755";
        public const string LoginBGColorCode = "#48A6F6";
        public const string LogoutBGColorCode = "#ECECEC";

        public const string AppName = "BriveTec";
        public const string AppDisplayName = "Caldarex Connect";
        public const string ServiceName = "CaldarexConnectService";

        /// <summary>
        /// OpenExecutableInstaller resolves both executables relative to the installed assembly's
        /// directory.
        /// </summary>
        public const string TapInstall = "taputil.exe";
        public const string eea_win_amd64 = "eea-win-amd64.exe";
    }
}
