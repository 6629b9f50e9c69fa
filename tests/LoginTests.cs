/*
 * These xUnit tests drive YouTubeLoginForm, YouTubeLoginHelper and ConfigForm against the WebView2
 * stub, whose Sign in button stores an SID cookie in a file. The static constructor points the
 * per-user data folder at a fresh temporary directory. xUnit builds a new instance per test, so
 * the instance constructor deletes the AlroLixLiveScreensaver folder before each test. SignIn
 * opens the login form, checks the address it was sent to and clicks Sign in. The tests then
 * compare the helper's answer, or the config form's label, before and after signing in and logging
 * out.
 */
using Microsoft.Web.WebView2.WinForms;
using Xunit;

namespace ConfigApp.Tests;

public class LoginTests
{
    static LoginTests()
    {
        // Under Mono, LocalApplicationData is XDG_DATA_HOME: keep the user's own browser profile out of the tests
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
    }

    public LoginTests()
    {
        // Each test starts on a profile that never signed in
        var profile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AlroLixLiveScreensaver");
        if (Directory.Exists(profile))
            Directory.Delete(profile, true);
    }

    private static void SignIn()
    {
        using var loginForm = new YouTubeLoginForm();
        loginForm.Show();
        var browser = loginForm.Controls.OfType<WebView2>().Single();
        Assert.Equal("https://accounts.google.com/ServiceLogin?service=youtube&continue=https://www.youtube.com",
                     browser.Controls.OfType<Label>().Single().Text);
        browser.Controls.OfType<Button>().Single(b => b.Text == "Sign in").PerformClick();
    }

    [Fact]
    public async Task SigningInOnTheLoginPageLogsIn()
    {
        Assert.False(await YouTubeLoginHelper.IsLoggedInAsync());
        SignIn();
        Assert.True(await YouTubeLoginHelper.IsLoggedInAsync());
    }

    [Fact]
    public async Task LogoutAfterSigningInLogsOut()
    {
        // Runs on a profile that never signed in, so LogoutAsync must cope with having nothing to
        // remove.
        await YouTubeLoginHelper.LogoutAsync();
        SignIn();
        await YouTubeLoginHelper.LogoutAsync();
        Assert.False(await YouTubeLoginHelper.IsLoggedInAsync());
    }

    [Fact]
    public async Task ConfigFormShowsTheLoginAndItsLogoutButtonLogsOut()
    {
        SignIn();
        using var configForm = new ConfigForm();
        configForm.Show();
        var status = configForm.Controls.OfType<Label>().Single();
        Assert.Equal("YouTube: logged in", status.Text);

        configForm.Controls.OfType<Button>().Single(b => b.Text == "Logout").PerformClick();
        // Checked straight after the click, so this expects the handler's awaits to be finished by
        // the time PerformClick returns.
        Assert.Equal("YouTube: not logged in", status.Text);
        Assert.False(await YouTubeLoginHelper.IsLoggedInAsync());
    }
}
