/*
 * Runs during setup as an installer class. After the install commits, it installs a TAP network
 * driver with a bundled tool and, when no reboot is needed, starts the application. Every path
 * comes from the setup context's "AssemblyPath" parameter, so each resolves inside the install
 * directory. InstallDriver sets _NeedReboot, and Commit reads it right after, so that order
 * decides whether the app is launched. Errors appear as message boxes; none is rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using BriveTec.Api;
using BriveTec.Models;
using BriveTec.Properties;
using System.Net.Http;
using System.Security.Policy;

namespace BriveTec
{
    /// <summary>
    /// RunInstaller(true) lets install tooling find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class OpenExecutableInstaller : Installer
    {

        /// <summary>
        /// Set only by InstallDriver and read by Commit.
        /// </summary>
        internal bool _NeedReboot = false;
        private System.ComponentModel.IContainer components = null;
        public OpenExecutableInstaller()
        {
            InitializeComponent();
        }

        public void InstallDriver()
        {
            try
            {
                // "AssemblyPath" is the setup host's path to this assembly; no working directory
                // is set, so the tool inherits the setup host's and gets the .inf by full path.
                string exePath = Path.Combine(Path.GetDirectoryName(Context.Parameters["AssemblyPath"]), "drivers\\windows\\wintapdrv\\" + GlobalConfig.TapInstall);
                // The arguments become: install "<tool dir>\OemVista.inf" tap0901, so the .inf
                // must sit beside the tool.
                var cmdOut = Helper.ExecCmdWithOutput(exePath, "install \"" + Path.Combine(Path.GetDirectoryName(exePath), "OemVista.inf") + "\" tap0901");
                // Any output without the "already installed" phrase, an error text included,
                // counts as a fresh install and asks for a reboot.
                if (!Helper.CheckIfDriverAlreadyInstalled(cmdOut))
                {
                    _NeedReboot = true;
                    MessageBox.Show("Please Reboot your machine to complete installation");
                }
            }
            catch (Exception ex)
            {
                // Failures are shown but not rethrown, so setup goes on and _NeedReboot stays
                // false.
                MessageBox.Show("Error while installing driver: " + ex.Message + " " + (ex.InnerException != null ? ex.InnerException.Message : ""));

            }
        }
        public void SetUpLoginPreferences()
        {
            try
            {
                string exePath = Path.Combine(Path.GetDirectoryName(Context.Parameters["AssemblyPath"]), GlobalConfig.eea_win_amd64);
                MessageBox.Show(exePath);
                // RunProcess returns after three seconds here while the tool keeps running.
                Helper.RunProcess(exePath, "--loglevel 4", false);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while setting up preferences: " + ex.Message + " " + (ex.InnerException != null ? ex.InnerException.Message : ""));

            }
        }
        private void StartService()
        {
            try
            {
                // Starting a service that is already running throws, and the catch turns that into
                // a message.
                using (var serviceController = new System.ServiceProcess.ServiceController(GlobalConfig.ServiceName))
                {
                    serviceController.Start();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Service '{GlobalConfig.ServiceName}' could not be started after service install. {ex.Message}");

            }
        }
        /// <summary>
        /// Runs after the install succeeds; base.Commit completes first, then the driver step and
        /// the launch.
        /// </summary>
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
            string exePath = "";
            try
            {
                InstallDriver();
                if (!_NeedReboot)
                {
                    // The path has no extension; GlobalConfig.AppName is used as it stands.
                    exePath = Path.GetDirectoryName(Context.Parameters["AssemblyPath"]) + "\\" + GlobalConfig.AppName;
                    Process.Start(exePath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while opening " + exePath + ". " + ex.Message + " " + (ex.InnerException != null ? ex.InnerException.Message : ""));

            }
        }
        /// <summary>
        /// Disposes the designer components container before the base installer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            
        }

    }

}
