/*
 * Collects static utilities shared across the app. They locate the assembly directory and cookie
 * file, flatten exception messages, run external processes and show message boxes. They also open
 * a URL in the user's default browser. The process helpers block the caller: ExecCmdWithOutput
 * until the process exits, and RunProcess until exit or for three seconds. The browser launcher
 * reads the http UserChoice ProgId from the registry, resolves its executable through
 * GetDefaultBrowser and falls back to cmd's start command when none is found.
 */
using BriveTec.Api;
using BriveTec.Models;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Windows;

namespace BriveTec
{
    public class Helper
    {
        /// <summary>
        /// Drops the last four characters of the entry module name, so "BriveTec.exe" gives
        /// "BriveTec"; this assumes a four-character extension.
        /// </summary>
        public static string GetAppName()
        {
            // Uses the entry assembly, unlike GetAppPath which uses the executing assembly; under
            // a host process the two can differ.
            Assembly executingAssembly = Assembly.GetEntryAssembly();
            return (executingAssembly.ManifestModule.Name.Substring(0,executingAssembly.ManifestModule.Name.Length-4));
        }
        public static string GetAppPath()
        {
            string appPath = "";
            // Gets the Assembly that is currently being executed.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();

            // Gets the full path to the directory that the 
            // current Assembly was loaded from.
            appPath = Path.GetDirectoryName(executingAssembly.Location);

            return appPath;
        }
        public static string GetCookieFilePath()
        {
            string appPath = "";
            // Gets the Assembly that is currently being executed.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();

            // Gets the full path to the directory that the 
            // current Assembly was loaded from.
            appPath = Path.GetDirectoryName(executingAssembly.Location);
            // E.g. an assembly loaded from C:\App gives C:\App\Cookie.dat.
            appPath = System.IO.Path.Combine(appPath, GlobalConfig.CookieFileName);

            return appPath;
        }
        public static bool CookieFileExists()
        {
            string cookieFileName = GetCookieFilePath();
            return File.Exists(cookieFileName);
        }
        /// <summary>
        /// Adds one level of inner message: "Send failed" with inner "Timeout" gives "Send failed.
        /// Timeout"; an inner message already contained in the outer one is not repeated.
        /// </summary>
        public static string GetExceptionDetails(Exception ex)
        {
            string errorMsg = ex.Message;
            if(ex.InnerException!=null)
            {
                if(!errorMsg.Contains(ex.InnerException.Message))
                errorMsg += ". " + ex.InnerException.Message;
            }
            return errorMsg;
        }
        /// <summary>
        /// Runs exePath synchronously and returns its whole standard output; standard error is not
        /// redirected.
        /// </summary>
        public static string ExecCmdWithOutput(string exePath, string arguments)
        {

            var process = new System.Diagnostics.Process
            {
                StartInfo =
                {
                    FileName = exePath,
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                }
            };
            if (arguments != null)
            {
                process.StartInfo.Arguments = arguments;
            }
            process.Start();
            // Output is read to the end before WaitForExit, so a full pipe buffer cannot stall the
            // child process.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            process.Close();
            return output;

        }
        /// <summary>
        /// A null output counts as installed, so InstallDriver then sets no reboot flag.
        /// </summary>
        public static bool CheckIfDriverAlreadyInstalled(string cmdOut)
        {
            if (cmdOut == null)
                return true;
            // The match is case-sensitive and on this exact phrase.
            return cmdOut.Contains("Windows TAP Driver is already installed");
        }
        /// <summary>
        /// Starts exePath with both output streams drained asynchronously into a local buffer; with
        /// waitToFinish false it waits three seconds, then releases its handle and leaves the
        /// process running.
        /// </summary>
        public static void RunProcess(string exePath, string arguments, bool waitToFinish=true)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(exePath);
            startInfo.Arguments = arguments;
            startInfo.WindowStyle = ProcessWindowStyle.Maximized;
            startInfo.CreateNoWindow = true;
            Process process = new Process();
            process.StartInfo = startInfo;

            var sb1 = new StringBuilder();
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;

            // Set our event handlers to asynchronously read the output.
            process.OutputDataReceived += new DataReceivedEventHandler((sender2, args) => sb1.AppendLine(args.Data));
            process.ErrorDataReceived += new DataReceivedEventHandler((sender2, args) => sb1.AppendLine(args.Data));
            // Redirection needs UseShellExecute false, and setting it here before Start is enough.
            process.StartInfo.UseShellExecute = false;
            process.Start();
            // Reading starts after Start; the handlers then run once per line, with null Data at
            // the end of each stream.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            if (waitToFinish)
            {
                process.WaitForExit();
                process.Close();
            }
            else
            {
                // Close only frees this object's handle; it does not end the child process.
                Thread.Sleep(3000);
                process.Close();
            }
        }
        public static void ShowInfoMessage(string msg)
        {
            System.Windows.MessageBox.Show(msg, GlobalConfig.AppDisplayName, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        public static void ShowErrorMessage(string msg)
        {
            System.Windows.MessageBox.Show(msg, GlobalConfig.AppDisplayName, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        /// <summary>
        /// Unlike the rest of Helper this is an instance method; it opens url in the browser
        /// registered for http, else through the shell.
        /// </summary>
        public void LaunchDefaultBrowser(string url)
        {
            String name = String.Empty;
            // OpenSubKey returns null when no user choice exists; the ?. then leaves progId null
            // and the cmd fallback runs.
            using (RegistryKey userChoiceKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
            {
                object progId = userChoiceKey?.GetValue("Progid");
                if (progId != null)
                {
                    name = GetDefaultBrowser(progId);
                }
            }
            if (name.Length > 0)
            {
                Process.Start(new ProcessStartInfo(name, url));
            }
            else
            {
                // Carets escape cmd metacharacters, so "a?x=1&y=2" reaches start whole instead of
                // being split at the &.
                url = url.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
                Process.Start(new ProcessStartInfo("cmd", "/c start " + url) { CreateNoWindow = true });
            }
        }
        /// <summary>
        /// Reads the ProgId's open command, lowercases it, drops quotes and cuts after the last
        /// ".exe", e.g. "c:\x\b.exe -- %1" gives "c:\x\b.exe"; no ".exe" or any failure gives "".
        /// </summary>
        private string GetDefaultBrowser(object progId)
        {
            string registryKey = progId + "\\shell\\open\\command";
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(registryKey))
            {
                if (key == null)
                {
                    return "";
                }

                try
                {
                    // GetValue(null) reads the key's default value; if it is missing, ToString
                    // throws and the catch leads to an empty result.
                    registryKey = key.GetValue(null).ToString().ToLower().Replace("\"", "");
                    if (registryKey.Contains(".exe"))
                    {
                        registryKey = registryKey.Substring(0, (registryKey.LastIndexOf(".exe", StringComparison.Ordinal) + ".exe".Length));
                        return registryKey;
                    }


                }
                catch
                {
                }
            }
            return "";
        }
    }
}
