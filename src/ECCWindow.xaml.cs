/*
 * Shows and controls the login, heartbeat and tunnel state reported by the REST API at
 * GlobalConfig.ApiURL in a borderless window. A DispatcherTimer polls GetStatus, first after 100
 * ms and then every 5 s, and each tick repaints the login state, heartbeat, tunnel IP, timestamps,
 * traffic totals and three data grids. The login button saves the chosen base URL through the
 * preferences API, then starts a login or logout and polls until the API reports the new state.
 * The tick handler and the click handler share the LoggedIn flag and the red/green image pairs,
 * and each stops the timer while it works. The remaining handlers clear messages, open a user page
 * in the browser, drag, minimize or close the window, and keep the grids pinned to their last row.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using BriveTec.Models;


namespace BriveTec
{
    /// <summary>
    /// Interaction logic for ECCWindow.xaml
    /// </summary>
    public partial class ECCWindow : Window
    {
        /// <summary>
        /// Last login state this window knows of. BtnLogin_Click reads it to choose between Logout
        /// and Login. Both that handler and every successful status tick overwrite it, so it
        /// follows the API within one polling interval.
        /// </summary>
        private bool LoggedIn = false;

        /// <summary>
        /// Drives status polling. Each handler that uses it stops it on entry and restarts it on
        /// exit, so a slow await in one tick never overlaps the next tick.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dispatcherTimer = null;
        /// <summary>
        /// Image pairs loaded once in Initializer: the _r/_g images and the two app icons show the
        /// logged-out and logged-in look, and SetLoginImages swaps between them. Until Initializer
        /// has run they are null.
        /// </summary>
        private BitmapImage authorized_i = null;
        private BitmapImage authorized_i_h = null;
        private BitmapImage account_r = null;
        private BitmapImage account_g = null;
        private BitmapImage heartbeat_r = null;
        private BitmapImage heartbeat_g = null;
        private BitmapImage tunnel_r = null;
        private BitmapImage tunnel_g = null;
        private BitmapImage appicon_r = null;
        private BitmapImage appicon_g = null;

        WebBrowserWindow browserWindow = null;

        /// <summary>
        /// Preferences last read from the API. BtnLogin_Click overwrites LoginBaseUrl with the
        /// combo box text before it saves the object back, so the other fields travel unchanged.
        /// </summary>
        BriveTec.Models.Preference LastPreference = null;

        #region Constructors

        public ECCWindow()
        {
            this.InitializeComponent();

            // The first tick fires after 100 ms, so the status appears almost at once.
            // DispatcherTimer_Tick then raises the interval to 5 s.
            this.dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            this.dispatcherTimer.Tick += new EventHandler(DispatcherTimer_Tick);
            this.dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            this.dispatcherTimer.Start();

            Initializer();
        }
        private async void Initializer()
        {
            try
            {
                ClearUI();

                // These pack URIs resolve to resources compiled into the BriveTec assembly. A
                // missing resource throws, and the empty catch below swallows it, which leaves the
                // remaining images null.
                this.authorized_i = new BitmapImage(new Uri("pack://application:,,,/BriveTec;component/Assets/authorized-i.png"));
                this.authorized_i_h = new BitmapImage(new Uri("pack://application:,,,/BriveTec;component/Assets/authorized-i-h.png"));

                this.account_r = new BitmapImage(new Uri("pack://application:,,,/BriveTec;component/Assets/account_r.png"));
                this.account_g = new BitmapImage(new Uri("pack://application:,,,/BriveTec;component/Assets/account_g.png"));

                this.heartbeat_r = new BitmapImage(new Uri("pack://application:,,,/BriveTec;component/Assets/heartbeat_r.png"));
                this.heartbeat_g = new BitmapImage(new Uri("pack://application:,,,/BriveTec;component/Assets/heartbeat_g.png"));

                this.tunnel_r = new BitmapImage(new Uri("pack://application:,,,/BriveTec;component/Assets/tunnel_r.png"));
                this.tunnel_g = new BitmapImage(new Uri("pack://application:,,,/BriveTec;component/Assets/tunnel_g.png"));

                this.appicon_g = new BitmapImage(new Uri("pack://application:,,,/BriveTec;component/caldarex.ico"));
                this.appicon_r = new BitmapImage(new Uri("pack://application:,,,/BriveTec;component/caldarex_r.ico"));

                // The window starts with the logged-in icon until the first status tick calls
                // SetLoginImages with the real state.
                this.Icon = appicon_g;


                // This call is not awaited, so Initializer returns as soon as the first API
                // request is pending, and the combo box fills later on the UI thread.
                PopulateLoginURLs();

            }
            catch
            {
            }
        }
        private async System.Threading.Tasks.Task PopulateLoginURLs()
        {
            // Each handler builds its own client against the same base URL. No client instance is
            // shared across calls.
            BriveTec.Api.RestApiClient client = new Api.RestApiClient(GlobalConfig.ApiURL, "");

            this.LastPreference = await client.GetPreferences();

            if (this.LastPreference.Success)
            {
                // The API returns the login URLs as one comma-separated string. Empty entries are
                // dropped, so "a,,b," gives two items. A null list leaves urls null, and the ?.
                // checks skip the combo update.
                string[] urls = this.LastPreference.LoginUrlList?.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                if (urls?.Length > 0)
                {
                    this.cbConnectURLs.ItemsSource = null;
                    this.cbConnectURLs.ItemsSource = urls;
                    // The first URL is preselected. A non-empty combo text is the condition both
                    // the tick handler and the login handler use before they enable or perform a
                    // login.
                    this.cbConnectURLs.Text = urls[0];
                }
            }
            else
            {
                // When preferences cannot be read, login stays disabled until a later tick
                // succeeds in calling this method again.
                this.btnLogin.IsEnabled = false;
                ClearUI();
            }
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // Closing this window alone is not enough here. Shutdown ends the whole application,
            // including any other open windows.
            Application.Current.Shutdown();
        }
        private async void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            var original = this.Cursor;
            this.Cursor = Cursors.Wait;

            try
            {
                // Polling is paused so a tick cannot repaint the button or flip LoggedIn while the
                // login or logout below is still in progress.
                this.dispatcherTimer.IsEnabled = false;
                this.dispatcherTimer.Stop();
                BriveTec.Api.RestApiClient client = new Api.RestApiClient(GlobalConfig.ApiURL, "");

                this.btnLogin.IsEnabled = false;

                // A fresh Preference is used when none could be loaded at startup, so that the
                // base URL can still be saved.
                if (this.LastPreference == null) this.LastPreference = new Preference();

                if (!string.IsNullOrEmpty(this.cbConnectURLs.Text))
                {
                    // The selected URL must be saved before Login or Logout is called. Those calls
                    // take no URL argument, so the API works from the stored preference.
                    this.LastPreference.LoginBaseUrl = this.cbConnectURLs.Text;

                    var prefResult = await client.SavePreferences(this.LastPreference);
                    if (prefResult.Success)
                    {
                        this.LastPreference = await client.GetPreferences();

                        // LoggedIn decides the action: true sends a logout and waits for
                        // LoginStates.Logout, and false sends a login and waits for
                        // LoginStates.Login.
                        if (this.LoggedIn)
                        {
                            if (this.LastPreference == null) this.LastPreference = await client.GetPreferences();

                            var result = await client.Logout();
                            if (result.Success)
                            {
                                var attempts = 0;
                                // Polling starts only if the first status read succeeds. If it
                                // fails, that failed status is the one compared below, and
                                // LoggedIn is left unchanged.
                                var status = await client.GetStatus();
                                if (status.Success)
                                {
                                    do
                                    {
                                        attempts++;
                                        if (attempts > 30) break;
                                        // The wait is awaited, so the window stays responsive.
                                        // Thirty attempts bound the wait at about 60 s. If the
                                        // limit is hit, LoggedIn is left as it was and the next
                                        // tick corrects it.
                                        await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(2));
                                        status = await client.GetStatus();

                                    } while (status.LoginState != LoginStates.Logout);
                                }

                                // The state is updated only on a confirmed Logout. After 30
                                // attempts without one, the flag stays as it was and the next
                                // timer tick reconciles it.
                                if (status.LoginState == LoginStates.Logout)
                                {
                                    this.LoggedIn = false;
                                    SetLoginImages(false);

                                }
                            }
                            else
                                Helper.ShowErrorMessage(result.Message);
                        }
                        else
                        {
                            if (this.LastPreference == null) this.LastPreference = await client.GetPreferences();

                            // This mirrors the logout branch: at most 30 polls 2 s apart, about 60
                            // s, waiting for LoginStates.Login. LoggedIn changes only if that
                            // state is actually seen.
                            var result = await client.Login();
                            if (result.Success)
                            {
                                var attempts = 0;
                                var status = await client.GetStatus();
                                if (status.Success)
                                {
                                    do
                                    {
                                        attempts++;
                                        if (attempts > 30) break;
                                        await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(2));
                                        status = await client.GetStatus();

                                    } while (status.LoginState != LoginStates.Login);
                                }

                                if (status.LoginState == LoginStates.Login)
                                {
                                    this.LoggedIn = true;
                                    SetLoginImages(true);
                                }
                            }
                            else
                                Helper.ShowErrorMessage(result.Message);
                        }
                    }
                    else
                        Helper.ShowErrorMessage("Preferences could not be saved. " + prefResult.Message);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the API calls is shown to the user, and the finally block
                // below still restores the window.
                Helper.ShowErrorMessage(Helper.GetExceptionDetails(ex));
            }
            finally
            {
                this.Cursor = original;
                this.btnLogin.IsEnabled = true;
                this.dispatcherTimer.IsEnabled = true;
                // A 10 ms interval makes the next tick run almost at once, so the labels, button
                // text and grids show the new state without the normal 5 s wait.
                this.dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
                this.dispatcherTimer.Start();
            }
        }

        private async void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopping at entry keeps a slow GetStatus from stacking ticks. The timer is
                // restarted at the bottom of this handler whether or not an exception was thrown.
                this.dispatcherTimer.IsEnabled = false;
                this.dispatcherTimer.Stop();
                BriveTec.Api.RestApiClient client = new Api.RestApiClient(GlobalConfig.ApiURL, "");


                var status = await client.GetStatus();

                if (status.Success)
                {
                    // If the login URLs could not be loaded at startup, each successful tick
                    // retries the load. The login button is enabled only once a URL is present.
                    if (string.IsNullOrEmpty(this.cbConnectURLs.Text))
                    {
                        await PopulateLoginURLs();

                        if (!string.IsNullOrEmpty(this.cbConnectURLs.Text))
                        {
                            this.btnLogin.IsEnabled = true;
                        }
                    }
                    else
                        this.btnLogin.IsEnabled = true;


                    this.tbTunnelIP.Text = status.UtunIp;

                    if (status.Heartbeatok)
                    {
                        this.tbHeartBeatStaus.Text = "Up";
                    }
                    else
                    {
                        this.tbHeartBeatStaus.Text = "Down";
                    }

                    // LoginState is compared as a value of LoginStates and is also shown as text.
                    // Three cases are handled: logged in, logout in progress, and anything else,
                    // which is treated as logged out.
                    if (status.LoginState == LoginStates.Login)
                    {
                        this.btnLogin.IsEnabled = true;
                        if (!string.IsNullOrEmpty(status.LoginEventTime))
                        {

                            //Parse timestamp from 2019-09-19T08:28:44.519509-0700
                            var times = status.LoginEventTime.Split(".".ToCharArray());
                            // The text before the first '.' has its last three characters removed.
                            // For the format shown above, those are the ':ss' seconds field, so
                            // the parsed time has minute precision. Because the zone offset after
                            // the fraction is also dropped, TryParse reads the time as local clock
                            // time.
                            if (times.Length > 0)
                            {
                                DateTime dt = DateTime.MinValue;
                                if (DateTime.TryParse(times[0].Substring(0, times[0].Length - 3), out dt))
                                {
                                    this.tbLoginTime.Text = dt.ToLongDateString();
                                    this.tbLoginTime1.Text = dt.ToLongTimeString();
                                    // tbLastLogin shows the raw text before the '.', seconds
                                    // included, unlike the parsed date and time fields.
                                    this.tbLastLogin.Text = times[0];
                                }
                            }
                        }
                        this.btnLogin.Content = "Logout";
                        // The button background colors come from GlobalConfig. Only the foreground
                        // colors are fixed here.
                        btnLogin.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(GlobalConfig.LogoutBGColorCode));
                        btnLogin.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));

                        this.tbLoggedIn.Text = "Logged In";
                        this.LoggedIn = true;
                        SetLoginImages(true);

                        this.tbReadyToConnect.Text = "Connected";
                        // The negative bottom margin takes up the space that the hidden combo box
                        // below leaves empty.
                        this.tbReadyToConnect.Margin = new Thickness(0, 0, 0, -20);

                        this.cbConnectURLs.Visibility = Visibility.Hidden;
                        this.tbAfterLogin.Text = "Since " + status.LoginEventTime;
                        this.tbAfterLogin.Visibility = Visibility.Visible;

                        DateTime loginTime = DateTime.MinValue;
                        var times1 = status.LoginEventTime.Split("+".ToCharArray());

                        if (times1.Length > 0)
                        {
                            var times2 = status.LoginEventTime.Split(".".ToCharArray());
                            if (times2.Length > 0)
                            {
                                // The same trimming as above applies here, so the start of the
                                // login minute serves as the login time. If parsing fails,
                                // loginTime stays MinValue and the active time text is left as it
                                // was.
                                DateTime.TryParse(times2[0].Trim().Substring(0, times2[0].Length - 3), out loginTime);
                                if (loginTime != DateTime.MinValue)
                                {
                                    var dif = DateTime.Now - loginTime;
                                    // TotalHours is cast to int, so durations over a day keep
                                    // counting in hours. For example, 26.5 h shows as "26h: 30m
                                    // 0s", while Minutes and Seconds give only the remainder.
                                    this.tbActiveTime.Text = string.Format("Active Time {0}h: {1}m {2}s", (int)dif.TotalHours, dif.Minutes, dif.Seconds);
                                }
                            }
                        }
                    }
                    else if (status.LoginState == LoginStates.LogoutInProgress)
                    {
                        this.btnLogin.IsEnabled = false;
                        // The raw state text is shown while a logout is running. ClearUI does not
                        // touch tbReadyToConnect, so the text survives the clear.
                        this.tbReadyToConnect.Text = status.LoginState;
                        ClearUI();
                    }
                    else
                    {
                        ClearUI();

                        this.LoggedIn = false;
                        SetLoginImages(false);

                        // The logout time is parsed with the same trimming as the login time.
                        // tbLoginTime1 is not cleared when no logout time is present, so it can
                        // still show an earlier value.
                        if (!string.IsNullOrEmpty(status.LogoutEventTime))
                        {
                            //Parse timestamp from 2019-09-19T08:28:44.519509-0700
                            var times = status.LogoutEventTime.Split(".".ToCharArray());
                            DateTime dt = DateTime.MinValue;
                            if (times.Length > 0)
                                if (DateTime.TryParse(times[0].Substring(0, times[0].Length - 3), out dt))
                                {
                                    this.tbLoginTime.Text = dt.ToLongDateString();
                                    this.tbLoginTime1.Text = dt.ToLongTimeString();
                                }
                        }
                        else
                            this.tbLoginTime.Text = "";

                        this.tbReadyToConnect.Text = "Ready to connect";
                        this.tbLoggedIn.Text = "Logged Out";
                        this.btnLogin.Content = "Login";
                        btnLogin.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(GlobalConfig.LoginBGColorCode));
                        btnLogin.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));

                        this.cbConnectURLs.Visibility = Visibility.Visible;
                        this.tbReadyToConnect.Margin = new Thickness(0, 0, 0, 0);
                        this.tbAfterLogin.Visibility = Visibility.Hidden;
                    }

                    // The version is fetched only while the field is empty. ClearUI blanks it, so
                    // the version is read again on the first good tick after any clear.
                    if (string.IsNullOrEmpty(this.tbVersion.Text))
                    {
                        var version = await client.GetVersion();

                        if (version.Success)
                        {
                            this.tbVersion.Text = version.Version;
                            this.tbCopyRigth.Text = version.Copyright;
                        }

                    }

                    // These three calls are not awaited. Each one finishes on its own after this
                    // tick has restarted the timer, and each fills its own CollectionViewSource.
                    FillDGTunnels(client);

                    FillDGMessages(client);

                    FillDGOverlayRoutes(client);
                }
                else
                {
                    // A failed status read blanks the panel, but LoggedIn, the images and the
                    // button text keep their last values.
                    ClearUI();
                }
            }
            catch (Exception)
            {

            }
            // The 5 s interval is the normal polling rate, and it also ends the 100 ms and 10 ms
            // fast first ticks.
            this.dispatcherTimer.IsEnabled = true;
            this.dispatcherTimer.Interval = new TimeSpan(0, 0, 5);
            this.dispatcherTimer.Start();
        }

        /// <summary>
        /// Resets the text fields and the message and route grids to empty. The tunnels view is not
        /// reset here, because FillDGTunnels replaces its source on every successful poll.
        /// </summary>
        private void ClearUI()
        {
            this.tbVersion.Text = "";
            this.tbHeartBeatStaus.Text = "Down";
            this.tbLastLogin.Text = "";
            this.tbActiveTime.Text = "";
            this.tbAfterLogin.Text = "";
            this.tbTunnelIP.Text = "";

            this.tbDataRecieved.Text = "";
            this.tbDataSent.Text = "";
            this.tbPacketRecieved.Text = "";
            this.tbPacketSent.Text = "";

            // FindResource throws if the key is missing. Every caller except Initializer runs
            // inside a try block.
            var itemCollectionViewSource = (System.Windows.Data.CollectionViewSource)this.FindResource("ItemCollectionViewOverlayRoutes");
            itemCollectionViewSource.Source = null;

            itemCollectionViewSource = (System.Windows.Data.CollectionViewSource)this.FindResource("ItemCollectionViewMessages");
            itemCollectionViewSource.Source = null;
        }
        /// <summary>
        /// Binds the tunnel list to the grid and shows traffic totals summed over all tunnels. With
        /// no tunnels, the four totals keep whatever text they last had.
        /// </summary>
        private async void FillDGTunnels(BriveTec.Api.RestApiClient client)
        {
            TunnelCollection tunnelObjects = await client.GetTunnels();
            var itemCollectionViewSource = (System.Windows.Data.CollectionViewSource)this.FindResource("ItemCollectionViewTunnels");
            itemCollectionViewSource.Source = tunnelObjects.Tunnels;

            if (tunnelObjects.Tunnels.Count > 0)
            {
                Int64 totalDataRecieved = tunnelObjects.Tunnels.Select(t => t.ReceivedBytes).Sum();
                Int64 totalPacketsRecieved = tunnelObjects.Tunnels.Select(t => t.ReceivedPackets).Sum();
                Int64 totalDataSent = tunnelObjects.Tunnels.Select(t => t.TransmitedBytes).Sum();
                Int64 totalPacketsSent = tunnelObjects.Tunnels.Select(t => t.TransmitedPackets).Sum();

                // Byte totals are scaled to a unit with one decimal place, and packet counts are
                // shown as plain integers.
                this.tbDataRecieved.Text = SizeSuffix(totalDataRecieved, 1);
                this.tbDataSent.Text = SizeSuffix(totalDataSent, 1);
                this.tbPacketRecieved.Text = totalPacketsRecieved.ToString();
                this.tbPacketSent.Text = totalPacketsSent.ToString();
            }
        }
        /// <summary>
        /// The index into this array is the power of 1024, so it must cover every magnitude an
        /// Int64 can reach. The largest Int64 value is about 8 EB, index 6.
        /// </summary>
        static readonly string[] SizeSuffixes =
                   { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
        /// <summary>
        /// Formats a byte count in binary units. For example, 1536 gives mag 1 and 1536/1024 = 1.5,
        /// which prints as "1.5 KB". The "n" format adds culture-specific group separators.
        /// </summary>
        static string SizeSuffix(Int64 value, int decimalPlaces = 1)
        {
            if (decimalPlaces < 0) { throw new ArgumentOutOfRangeException("decimalPlaces"); }
            // The magnitude of a negative value is formatted and prefixed with "-". The recursive
            // call always uses one decimal place, whatever decimalPlaces was passed.
            if (value < 0) { return "-" + SizeSuffix(-value, 1); }
            if (value == 0) { return string.Format($"{{0:n{decimalPlaces}}} B", 0); }

            // mag is 0 for bytes, 1 for KB, 2, for MB, etc.
            int mag = (int)Math.Log(value, 1024);

            // 1L << (mag * 10) == 2 ^ (10 * mag) 
            // [i.e. the number of bytes in the unit corresponding to mag]
            decimal adjustedSize = (decimal)value / (1L << (mag * 10));

            // make adjustment when the value is large enough that
            // it would round up to 1000 or more
            if (Math.Round(adjustedSize, decimalPlaces) >= 1000)
            {
                // A worked case: 1000 bytes gives mag 0 and an adjusted size of 1000, which rounds
                // to at least 1000, so it is promoted to 1000/1024 ≈ 0.98, shown as "1.0 KB"
                // rather than "1,000.0 B".
                mag += 1;
                adjustedSize /= 1024;
            }

            return string.Format($"{{0:n{decimalPlaces}}} {{1}}",
                adjustedSize,
                SizeSuffixes[mag]);
        }
        /// <summary>
        /// The whole message list is reassigned on every tick, which rebuilds the grid view each
        /// time.
        /// </summary>
        private async void FillDGMessages(BriveTec.Api.RestApiClient client)
        {
            MessageCollection objects = await client.GetMessages();
            var itemCollectionViewSource = (System.Windows.Data.CollectionViewSource)this.FindResource("ItemCollectionViewMessages");
            itemCollectionViewSource.Source = objects.Messages;

        }
        private async void FillDGOverlayRoutes(BriveTec.Api.RestApiClient client)
        {
            OverlayRouteCollection objects = await client.GetOverlayRoutes();
            var itemCollectionViewSource = (System.Windows.Data.CollectionViewSource)this.FindResource("ItemCollectionViewOverlayRoutes");
            itemCollectionViewSource.Source = objects.OverlayRoutes;

        }
        /// <summary>
        /// Switches every status image, the window icon and the details button together, so the
        /// visuals always match the isLoggedIn value passed in.
        /// </summary>
        private void SetLoginImages(bool isLoggedIn)
        {
            this.BtnViewAlertsAndDetails.IsEnabled = isLoggedIn;

            if (isLoggedIn)
            {
                this.imgAuthorized.ImageSource = this.authorized_i_h;
                this.imgLoggedIn.ImageSource = this.account_g;
                this.imgHeartbeat.ImageSource = this.heartbeat_g;
                this.imgTunnel.ImageSource = this.tunnel_g;
                this.Icon = appicon_g;
            }
            else
            {
                this.imgAuthorized.ImageSource = this.authorized_i;
                this.imgLoggedIn.ImageSource = this.account_r;
                this.imgHeartbeat.ImageSource = this.heartbeat_r;
                this.imgTunnel.ImageSource = this.tunnel_r;
                this.Icon = appicon_r;
            }
        }
        private async void BtnClearMessages_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BriveTec.Api.RestApiClient client = new Api.RestApiClient(GlobalConfig.ApiURL, "");
                // Only the server-side messages are cleared here. The grid empties on the next
                // tick, when FillDGMessages reloads the list.
                await client.ClearMessages();
            }
            catch (Exception)
            {

            }
        }

        private void GridTop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove must be called while the left button is down. That holds here because it is
            // called from the button-down handler of the top grid.
            DragMove();
        }

        private void DgMessages_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // Returns early in three cases: the content fits and there is nothing to scroll,
                // the grid is empty, or neither the extent nor the viewport changed, as in a plain
                // user scroll.
                if (e.ExtentHeight < e.ViewportHeight) return;
                if (dgMessages.Items.Count <= 0) return;

                if (e.ExtentHeightChange == 0 && e.ViewportHeightChange == 0) return;

                // Rebuilds the layout as it was before the change. If the old view bottom was
                // within 5 px of the old content end, the grid follows new rows to the end.
                // Otherwise the user's scroll position is kept.
                double heightWithNoScroll = e.ExtentHeight - e.ExtentHeightChange;
                double previousDistanceFromTop = e.VerticalOffset - e.VerticalChange;
                double previousViewHeight = e.ViewportHeight - e.ViewportHeightChange;

                if (previousDistanceFromTop + previousViewHeight + 5 >= heightWithNoScroll)
                    dgMessages.ScrollIntoView(dgMessages.Items[dgMessages.Items.Count - 1]);
            }
            catch (Exception)
            {

            }
        }
        private void DgTunnels_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (e.ExtentHeight < e.ViewportHeight) return;
                // Same pinning rule as the messages grid, applied to the tunnels grid.
                if (dgTunnels.Items.Count <= 0) return;

                if (e.ExtentHeightChange == 0 && e.ViewportHeightChange == 0) return;

                double heightWithNoScroll = e.ExtentHeight - e.ExtentHeightChange;
                double previousDistanceFromTop = e.VerticalOffset - e.VerticalChange;
                double previousViewHeight = e.ViewportHeight - e.ViewportHeightChange;

                if (previousDistanceFromTop + previousViewHeight + 5 >= heightWithNoScroll)
                    dgTunnels.ScrollIntoView(dgTunnels.Items[dgTunnels.Items.Count - 1]);
            }
            catch (Exception)
            {

            }
        }

        private void DgOverlayRoutes_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (e.ExtentHeight < e.ViewportHeight) return;
                // Same pinning rule as the messages grid, applied to the overlay routes grid.
                if (dgOverlayRoutes.Items.Count <= 0) return;

                if (e.ExtentHeightChange == 0 && e.ViewportHeightChange == 0) return;

                double heightWithNoScroll = e.ExtentHeight - e.ExtentHeightChange;
                double previousDistanceFromTop = e.VerticalOffset - e.VerticalChange;
                double previousViewHeight = e.ViewportHeight - e.ViewportHeightChange;

                if (previousDistanceFromTop + previousViewHeight + 5 >= heightWithNoScroll)
                    dgOverlayRoutes.ScrollIntoView(dgOverlayRoutes.Items[dgOverlayRoutes.Items.Count - 1]);
            }
            catch (Exception)
            {

            }
        }

        #endregion

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private async void BtnViewAlertsAndDetails_Click(object sender, RoutedEventArgs e)
        {
            string url = "";
            try
            {
                // A fresh status read decides the action. The page opens only when the API reports
                // a logged-in state and gives a user name.
                if (!string.IsNullOrEmpty(this.cbConnectURLs.Text))
                {
                    BriveTec.Api.RestApiClient client = new Api.RestApiClient(GlobalConfig.ApiURL, "");


                    var status = await client.GetStatus();

                    if (status.LoginState == LoginStates.Login)
                    {
                        var user = status.LoginUserName;
                        if (!string.IsNullOrEmpty(user))
                        {
                            // Only the host of the selected login URL is kept. The scheme is
                            // forced to https, and the path is "/enterpriseuser/" plus the user
                            // name. Text that is not an absolute URI makes the Uri constructor
                            // throw, and the message below then shows an empty url.
                            var uri = new Uri(this.cbConnectURLs.Text);
                            var host = uri.Host;
                            url = "https://" + host + "/enterpriseuser/" + user;
                            // The URL is handed to Process.Start, which opens it with the handler
                            // the system registers for it.
                            Process.Start(url);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.ShowErrorMessage("Could not browse the url '" + url + "'" + Helper.GetExceptionDetails(ex));
            }
        }


    }


}
