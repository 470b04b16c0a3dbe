/*
 * Starts the WPF application, wires three global exception hooks and shuts down when another
 * process with the same name is already running. OnStartup installs the hooks before the instance
 * check, so a failure during that check is already reported. Every hook routes to
 * LogUnhandledException, which shows an error box.
 */
using BriveTec.Properties;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace BriveTec
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        const string UniqueAppId = "9A197354-9994-4501-979D-C030CDF1B18D";
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            SetupExceptionHandling();
            if(IsAppRunning())
            {
                // Shutdown is requested only after the user closes this box.
                Helper.ShowErrorMessage("Another instance is already running.");
                Application.Current.Shutdown();
            }
        }

        bool IsAppRunning()
        {
            // The list includes the current process, so a count above one means at least one other
            // process shares the executable's name.
            return System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1;
        }

        private void SetupExceptionHandling()
        {
            // Reports exceptions from any thread; this event cannot mark them handled, so the
            // process still ends afterwards.
            AppDomain.CurrentDomain.UnhandledException += (s, e) => LogUnhandledException(
                (Exception)e.ExceptionObject,
                "AppDomain.CurrentDomain.UnhandledException");

            DispatcherUnhandledException += (s, e) =>
            {
                LogUnhandledException(e.Exception, "Application.Current.DispatcherUnhandledException");
                // Marking UI-thread exceptions handled keeps the application running after the box
                // is closed.
                e.Handled = true;
            };

            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                LogUnhandledException(e.Exception, "TaskScheduler.UnobservedTaskException");
                // SetObserved stops a faulted, unobserved task from escalating under the runtime's
                // unobserved-exception policy.
                e.SetObserved();
            };
        }

        /// <summary>
        /// Shows the assembly name and version, the source and the exception's details; failures
        /// while showing are swallowed so this handler never throws.
        /// </summary>
        private void LogUnhandledException(Exception exception, string source)
        {
            string message = $"Unhandled exception ({source})";
            try
            {
                System.Reflection.AssemblyName assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
                message = $"Unhandled exception in {assemblyName.Name} v{assemblyName.Version} ({source}): {Helper.GetExceptionDetails(exception)}";
                Helper.ShowErrorMessage("Error: " + message);
            }
            catch (Exception)
            {
            }
            finally
            {
            }
        }
    }
}
