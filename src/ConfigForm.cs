/*
 * Settings window that shows whether a YouTube login is present and lets the user open the login
 * dialog or log out. When the window is first shown, and after either button's action,
 * RefreshStatusAsync asks YouTubeLoginHelper for the login state and writes the answer into the
 * status label. The form keeps no login state of its own, so the label shows only what the helper
 * reports.
 */
namespace ConfigApp;

public class ConfigForm : Form
{
    /// <summary>
    /// All three controls are assigned in InitializeComponents, which the constructor runs first;
    /// null! only silences the nullable warning until then.
    /// </summary>
    private Label _statusLabel = null!;
    private Button _loginButton = null!;
    private Button _logoutButton = null!;

    public ConfigForm()
    {
        InitializeComponents();
    }

    private void InitializeComponents()
    {
        Text = "AlroLix Live Screensaver Settings";
        Size = new Size(400, 150);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        BackColor = Color.FromArgb(30, 30, 30);
        ForeColor = Color.White;

        _statusLabel = new Label
        {
            Text = "Checking YouTube login...",
            Location = new Point(10, 10),
            Size = new Size(360, 25),
            ForeColor = Color.LightGray
        };

        _loginButton = new Button
        {
            Text = "Login to YouTube",
            Location = new Point(10, 50),
            Size = new Size(150, 35),
            BackColor = Color.FromArgb(0, 120, 215),
            ForeColor = Color.White,
            FlatStyle = FlatStyle.Flat
        };
        _loginButton.Click += async (s, e) =>
        {
            // ShowDialog blocks until the dialog closes, so the refresh below sees whatever the
            // user did there; the using disposes the dialog first.
            using (var loginForm = new YouTubeLoginForm())
                loginForm.ShowDialog(this);
            await RefreshStatusAsync();
        };

        _logoutButton = new Button
        {
            Text = "Logout",
            Location = new Point(170, 50),
            Size = new Size(100, 35),
            ForeColor = Color.White,
            FlatStyle = FlatStyle.Flat
        };
        _logoutButton.Click += async (s, e) =>
        {
            // Awaited before the refresh so the label reads the state after logout has finished.
            await YouTubeLoginHelper.LogoutAsync();
            await RefreshStatusAsync();
        };

        Controls.AddRange(new Control[] { _statusLabel, _loginButton, _logoutButton });
    }

    /// <summary>
    /// Refreshing here rather than in the constructor lets the window appear with the checking text
    /// first; async void is the only async shape this void override allows.
    /// </summary>
    protected override async void OnShown(EventArgs e)
    {
        base.OnShown(e);
        await RefreshStatusAsync();
    }

    private async Task RefreshStatusAsync()
    {
        _statusLabel.Text = await YouTubeLoginHelper.IsLoggedInAsync() ? "YouTube: logged in" : "YouTube: not logged in";
    }
}
