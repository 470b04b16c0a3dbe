/*
 * Hosts a WPF WebBrowser window with an address box and back, forward and go commands. Both
 * constructors clear the system-menu style on the native window, which removes its title-bar
 * buttons. Closing is turned into hiding, so the instance can be shown again and pointed elsewhere
 * through Url or Navigate. Navigation errors appear in a message box, and the address box follows
 * each navigation as it starts.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;

namespace BriveTec
{
    /// <summary>
    /// Interaction logic for WebBrowserWindow.xaml
    /// </summary>
    public partial class WebBrowserWindow : Window
    {
        /// <summary>
        /// Write-only: setting it navigates at once and nothing is stored, so it cannot be read
        /// back.
        /// </summary>
        public string Url
        {
            set
            {
                Navigate(value);
            }
        }
        /// <summary>
        /// GWL_STYLE is the Win32 index of the window style, and WS_SYSMENU is the style bit for
        /// the title-bar system menu and its buttons.
        /// </summary>
        const int GWL_STYLE = -16,
WS_SYSMENU = 0x80000;
        public void Navigate(string url)
        {
            try
            {
                // Exceptions from the browser control, such as for an address it cannot parse, are
                // shown instead of propagating.
                wbSample.Navigate(url);
            }
            catch (Exception ex)
            {
                Helper.ShowErrorMessage("Could not browse the url '" + url + "'. " + Helper.GetExceptionDetails(ex));
            }
        }
        public WebBrowserWindow()
        {
            InitializeComponent();
            try
            {
                // EnsureHandle creates the native window before Show, so the style change is in
                // place when the window first appears.
                var hwnd = new WindowInteropHelper(this).EnsureHandle();

                // Reads the current style and clears only the system-menu bit, keeping every other
                // style bit.
                SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            }
            catch { }
        }
        public WebBrowserWindow(string url)
        {
            InitializeComponent();
            try
            {
                var hwnd = new WindowInteropHelper(this).EnsureHandle();

                SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            }
            catch { }
            // Navigates after the style step, whether or not that step failed.
            Navigate(url);
        }
        private void txtUrl_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                Navigate(txtUrl.Text);
        }

        private void wbSample_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Runs when navigation starts, so the box shows the target even if loading later
            // fails.
            txtUrl.Text = e.Uri.OriginalString;
        }

        private void BrowseBack_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The null check covers command queries that can arrive before the browser control
            // exists.
            e.CanExecute = (wbSample != null) && wbSample.CanGoBack;
        }

        private void BrowseBack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            wbSample.GoBack();
        }

        private void BrowseForward_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (wbSample != null) && wbSample.CanGoForward;
        }

        private void BrowseForward_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            wbSample.GoForward();
        }

        private void GoToPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Go is always enabled; an empty address goes to Navigate and its error path.
            e.CanExecute = true;
        }

        private void GoToPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Navigate(txtUrl.Text);
        }
        /// <summary>
        /// These user32 entry points work with 32-bit style values, which is all GWL_STYLE needs.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Cancelling the close and hiding keeps the instance and its browser state alive for later
        /// reuse.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;
            e.Cancel = true;
        }
    }
}
