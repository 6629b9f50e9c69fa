/*
 * Keeps a WebView2 browser profile in a fixed folder under local application data, so that a
 * Google sign-in made in YouTubeLoginForm persists between runs. YouTubeLoginHelper later opens
 * that same folder through a hidden CookieCheckForm, either to look for sign-in cookies or to
 * delete them. The folder path is built separately at both places and must stay identical.
 * Otherwise the helper would read a different, empty profile and report the user as logged out.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace ConfigApp;

public class YouTubeLoginForm : Form
{
    private WebView2 _webView;
    private Button _closeButton = null!;
    private Label _instructionsLabel = null!;

    public YouTubeLoginForm()
    {
        InitializeComponents();
        // The async setup runs on its own after the constructor returns; its failures are handled
        // inside it, which shows a message and closes the form.
        InitializeWebViewAsync();
    }

    private void InitializeComponents()
    {
        Text = "Login to YouTube";
        Size = new Size(800, 700);
        FormBorderStyle = FormBorderStyle.Sizable;
        StartPosition = FormStartPosition.CenterParent;
        BackColor = Color.FromArgb(30, 30, 30);
        ForeColor = Color.White;
        MinimumSize = new Size(600, 500);

        _instructionsLabel = new Label
        {
            Text = "Sign in with your Google account that has YouTube Premium. Close this window when done.",
            Location = new Point(10, 10),
            Size = new Size(760, 25),
            ForeColor = Color.LightGray,
            Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top
        };

        _closeButton = new Button
        {
            Text = "Done - Close Window",
            Size = new Size(150, 35),
            BackColor = Color.FromArgb(0, 120, 215),
            ForeColor = Color.White,
            FlatStyle = FlatStyle.Flat,
            Anchor = AnchorStyles.Bottom | AnchorStyles.Right
        };
        // Places the button 10 px from the bottom-right corner of the current client area; the
        // Bottom|Right anchor keeps it there when the window is resized.
        _closeButton.Location = new Point(ClientSize.Width - _closeButton.Width - 10,
                                         ClientSize.Height - _closeButton.Height - 10);
        _closeButton.Click += (s, e) => Close();

        Controls.AddRange(new Control[] { _instructionsLabel, _closeButton });
    }

    private async Task InitializeWebViewAsync()
    {
        try
        {
            // Leaves 10 px on each side and starts below the label at y=40; the height of
            // ClientSize.Height - 100 ends 60 px above the bottom, which holds the 35 px button
            // and its 10 px margin.
            _webView = new WebView2
            {
                Location = new Point(10, 40),
                Size = new Size(ClientSize.Width - 20, ClientSize.Height - 100),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };

            Controls.Add(_webView);

            var userDataFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "AlroLixLiveScreensaver",
                "WebView2");
            // Creates the folder before the environment uses it; it does nothing if the folder
            // already exists.
            Directory.CreateDirectory(userDataFolder);

            // Passing null as the browser folder lets WebView2 use the installed runtime, and the
            // user data folder is where cookies and the sign-in session are stored.
            var env = await CoreWebView2Environment.CreateAsync(null, userDataFolder);
            await _webView.EnsureCoreWebView2Async(env);

            // Navigation starts only once the core is ready, because CoreWebView2 is null before
            // EnsureCoreWebView2Async completes.
            _webView.CoreWebView2.Navigate("https://accounts.google.com/ServiceLogin?service=youtube&continue=https://www.youtube.com");
        }
        catch (Exception ex)
        {
            // Any failure in setting up or navigating the browser is shown to the user, and the
            // login window is then closed.
            MessageBox.Show($"Failed to initialize browser: {ex.Message}", "Error",
                          MessageBoxButtons.OK, MessageBoxIcon.Error);
            Close();
        }
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // The null-conditional guards against closing while no browser control has been assigned.
        _webView?.Dispose();
        base.OnFormClosing(e);
    }
}

public static class YouTubeLoginHelper
{
    private static readonly string UserDataFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "AlroLixLiveScreensaver",
        "WebView2");

    /// <summary>
    /// Finding any one of these names on youtube.com or google.com counts as signed in.
    /// </summary>
    private static readonly string[] AuthCookieNames = { "SID", "SSID", "HSID", "APISID", "SAPISID" };

    /// <summary>
    /// Returns false on any exception, so a WebView2 runtime that fails to start is reported the
    /// same way as being logged out.
    /// </summary>
    public static async Task<bool> IsLoggedInAsync()
    {
        try
        {
            Directory.CreateDirectory(UserDataFolder);

            // Create a hidden CookieCheckForm to check login status
            using var helperForm = new CookieCheckForm(UserDataFolder);
            return await helperForm.CheckLoginAsync();
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Unlike the login check, failures here reach the caller.
    /// </summary>
    public static async Task LogoutAsync()
    {
        try
        {
            Directory.CreateDirectory(UserDataFolder);

            // Create a hidden CookieCheckForm to clear cookies
            using var helperForm = new CookieCheckForm(UserDataFolder);
            await helperForm.ClearCookiesAsync();
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Hidden form used for cookie operations only.
    /// </summary>
    private class CookieCheckForm : Form
    {
        private readonly WebView2 _webView;
        private readonly string _userDataFolder;

        /// <summary>
        /// An opacity of 0, the minimized state, a 1×1 size and no taskbar entry keep the form
        /// unseen while its WebView2 initializes.
        /// </summary>
        public CookieCheckForm(string userDataFolder)
        {
            _userDataFolder = userDataFolder;
            ShowInTaskbar = false;
            WindowState = FormWindowState.Minimized;
            FormBorderStyle = FormBorderStyle.None;
            Opacity = 0;
            Size = new Size(1, 1);

            _webView = new WebView2
            {
                Dock = DockStyle.Fill
            };
            Controls.Add(_webView);
        }

        public async Task<bool> CheckLoginAsync()
        {
            // Show form for WebView2 initialization
            Show();

            // Uses the folder passed in by the helper, so it reads the cookies that
            // YouTubeLoginForm stored.
            var env = await CoreWebView2Environment.CreateAsync(null, _userDataFolder);
            await _webView.EnsureCoreWebView2Async(env);

            var cookieManager = _webView.CoreWebView2.CookieManager;

            // Check YouTube cookies
            var cookies = await cookieManager.GetCookiesAsync("https://www.youtube.com");
            // Returns on the first match; google.com is queried only when youtube.com has no
            // matching cookie.
            foreach (var cookie in cookies)
            {
                if (AuthCookieNames.Contains(cookie.Name))
                {
                    Close();
                    return true;
                }
            }

            // Check Google cookies
            var googleCookies = await cookieManager.GetCookiesAsync("https://www.google.com");
            foreach (var cookie in googleCookies)
            {
                if (AuthCookieNames.Contains(cookie.Name))
                {
                    Close();
                    return true;
                }
            }

            Close();
            return false;
        }

        /// <summary>
        /// Deletes every cookie for the three origins, not only the names in AuthCookieNames.
        /// </summary>
        public async Task ClearCookiesAsync()
        {
            Show();

            var env = await CoreWebView2Environment.CreateAsync(null, _userDataFolder);
            await _webView.EnsureCoreWebView2Async(env);

            var cookieManager = _webView.CoreWebView2.CookieManager;

            // Clear YouTube cookies
            var youtubeCookies = await cookieManager.GetCookiesAsync("https://www.youtube.com");
            foreach (var cookie in youtubeCookies)
            {
                cookieManager.DeleteCookie(cookie);
            }

            // Clear Google cookies
            var googleCookies = await cookieManager.GetCookiesAsync("https://www.google.com");
            foreach (var cookie in googleCookies)
            {
                cookieManager.DeleteCookie(cookie);
            }

            // Clear account cookies
            var accountsCookies = await cookieManager.GetCookiesAsync("https://accounts.google.com");
            foreach (var cookie in accountsCookies)
            {
                cookieManager.DeleteCookie(cookie);
            }

            // Closes the hidden form after the deletions; the caller's using statement then
            // disposes it.
            Close();
        }

    }
}
