// Stand-in for the Microsoft.Web.WebView2 package: the Edge WebView2 browser has no runtime here.
// It keeps the browser profile's cookies in one file of the user data folder, and shows the address
// it is sent to with a plain stand-in for Google's sign-in page, whose "Sign in" sets the account cookie SID.
namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Environment
    {
        private CoreWebView2Environment(string userDataFolder) => UserDataFolder = userDataFolder;

        internal string UserDataFolder { get; }

        public static Task<CoreWebView2Environment> CreateAsync(string? browserExecutableFolder, string userDataFolder) =>
            Task.FromResult(new CoreWebView2Environment(userDataFolder));
    }

    public class CoreWebView2
    {
        private readonly Control _view;

        internal CoreWebView2(Control view, CoreWebView2Environment environment)
        {
            _view = view;
            CookieManager = new CoreWebView2CookieManager(Path.Combine(environment.UserDataFolder, "Cookies"));
        }

        public CoreWebView2CookieManager CookieManager { get; }

        public void Navigate(string uri)
        {
            // The page's domain: google.com for accounts.google.com
            var domain = string.Join(".", new Uri(uri).Host.Split('.').Reverse().Take(2).Reverse());
            var signInButton = new Button { Text = "Sign in", Dock = DockStyle.Top };
            signInButton.Click += (s, e) => CookieManager.SetCookie(domain, "SID", Guid.NewGuid().ToString("N"));

            _view.Controls.Clear();
            _view.Controls.Add(signInButton);
            _view.Controls.Add(new Label { Text = uri, UseMnemonic = false, Dock = DockStyle.Top });
        }
    }

    public class CoreWebView2Cookie
    {
        internal CoreWebView2Cookie(string domain, string name, string value)
        {
            Domain = domain;
            Name = name;
            Value = value;
        }

        internal string Domain { get; }
        public string Name { get; }
        /// <summary>
        /// Domain and Value are internal here, while the WebView2 package exposes both as public
        /// properties, so code outside this stub can read only Name.
        /// </summary>
        internal string Value { get; }
    }

    public class CoreWebView2CookieManager
    {
        private readonly string _file;

        internal CoreWebView2CookieManager(string file) => _file = file;

        public Task<List<CoreWebView2Cookie>> GetCookiesAsync(string uri)
        {
            var host = new Uri(uri).Host;
            return Task.FromResult(Read().Where(c => host == c.Domain || host.EndsWith("." + c.Domain)).ToList());
        }

        public void DeleteCookie(CoreWebView2Cookie cookie) =>
            Write(Read().Where(c => c.Domain != cookie.Domain || c.Name != cookie.Name));

        internal void SetCookie(string domain, string name, string value) =>
            Write(Read().Where(c => c.Domain != domain || c.Name != name).Append(new CoreWebView2Cookie(domain, name, value)));

        private IEnumerable<CoreWebView2Cookie> Read() =>
            (File.Exists(_file) ? File.ReadAllLines(_file) : new string[0])
                .Select(line => line.Split('\t'))
                .Select(fields => new CoreWebView2Cookie(fields[0], fields[1], fields[2]));

        private void Write(IEnumerable<CoreWebView2Cookie> cookies) =>
            File.WriteAllLines(_file, cookies.Select(c => $"{c.Domain}\t{c.Name}\t{c.Value}").ToList());
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    using Microsoft.Web.WebView2.Core;

    public class WebView2 : Control
    {
        public CoreWebView2 CoreWebView2 { get; private set; } = null!;

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment)
        {
            CoreWebView2 = new CoreWebView2(this, environment);
            // Completes at once, whereas the real control finishes initialization asynchronously
            // and leaves CoreWebView2 null until then.
            return Task.CompletedTask;
        }
    }
}
