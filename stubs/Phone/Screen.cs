// The stand-in phone's screen: shows the app's top page as text, with the elements that take input
// numbered, and carries out the user's commands on them. As Forms' Android platform does, it keeps
// the modal pages, enables and "appears" the pages it shows and answers alerts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Firebase.Messaging;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    class Screen : INavigation
    {
        Application _app;
        readonly List<Page> _modals = new List<Page>();
        readonly List<AlertArguments> _alerts = new List<AlertArguments>();
        readonly List<Action<string>> _inputs = new List<Action<string>>();
        readonly Dictionary<WebView, string[]> _addresses = new Dictionary<WebView, string[]>();
        readonly HashSet<Page> _appeared = new HashSet<Page>();
        WebView _webView;
        string _shown;

        public void Show(Application app)
        {
            // An activity created again loads a new application: its screen starts with no modal pages.
            _modals.Clear();
            _app = app;
            app.NavigationProxy.Inner = this;
            // A new main page starts a new screen: the modal pages go.
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    _modals.Clear();
            };
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => _alerts.Add(alert));
        }

        public void Refresh()
        {
            var text = Render();
            if (text != _shown)
            {
                _shown = text;
                Console.WriteLine("--------");
                Console.Write(text);
            }
        }

        string Render()
        {
            _inputs.Clear();
            _webView = null;
            var sb = new StringBuilder();
            var foreground = ActivityThread.Foreground;
            if (_app == null || foreground == null || foreground.Stopped)
            {
                sb.AppendLine("(home screen)");
            }
            else if (_alerts.Count > 0)
            {
                var alert = _alerts[0];
                sb.AppendLine("Alert: " + alert.Title);
                sb.AppendLine(alert.Message);
                if (alert.Accept != null)
                    Input(sb, "(" + alert.Accept + ")", _ => Answer(alert, true));
                Input(sb, "(" + alert.Cancel + ")", _ => Answer(alert, false));
            }
            else
            {
                var top = (Page)PopupNavigation.PopupStack.LastOrDefault() ?? _modals.LastOrDefault() ?? _app.MainPage;
                Appear();
                RenderPage(sb, top);
            }
            foreach (var shown in NotificationManager.Shown)
            {
                var n = shown.Value;
                Input(sb, $"notification: {n.Title} | {n.Text} (icon {DrawableName(n.SmallIcon)})", _ =>
                {
                    if (n.AutoCancel)
                        NotificationManager.Cancel(shown.Key);
                    n.ContentIntent?.Send();
                });
            }
            return sb.ToString();
        }

        void Answer(AlertArguments alert, bool result)
        {
            _alerts.Remove(alert);
            alert.SetResult(result);
        }

        /// <summary>
        /// Enables every page that can be shown and sends Appearing to the pages on top when they come
        /// up, Disappearing to those they cover.
        /// </summary>
        void Appear()
        {
            var pages = new List<Page> { _app.MainPage };
            pages.AddRange(_modals);
            pages.AddRange(PopupNavigation.PopupStack);
            for (var i = 0; i < pages.Count; i++)
            {
                pages[i].IsPlatformEnabled = true;
                if (pages[i] is MasterDetailPage master)
                    pages.AddRange(new[] { master.Master, master.Detail });
                if (pages[i] is NavigationPage navigation)
                    pages.AddRange(navigation.Navigation.NavigationStack);
            }
            var visible = new HashSet<Page>(PopupNavigation.PopupStack) { _modals.LastOrDefault() ?? _app.MainPage };
            foreach (var page in _appeared.Except(visible).ToList())
            {
                _appeared.Remove(page);
                page.SendDisappearing();
            }
            foreach (var page in visible.Where(p => _appeared.Add(p)))
                page.SendAppearing();
        }

        void RenderPage(StringBuilder sb, Page page)
        {
            switch (page)
            {
                case MasterDetailPage master:
                    RenderPage(sb, master.IsPresented ? master.Master : master.Detail);
                    break;
                case NavigationPage navigation:
                    RenderPage(sb, navigation.CurrentPage);
                    break;
                case ContentPage content:
                    if (!string.IsNullOrEmpty(content.Title))
                        sb.AppendLine("== " + content.Title + " ==");
                    foreach (var item in content.ToolbarItems)
                        Input(sb, $"toolbar: {item.Text} (icon {ImageName(item.IconImageSource)})", _ => ((IMenuItemController)item).Activate());
                    RenderView(sb, content.Content);
                    break;
            }
        }

        void RenderView(StringBuilder sb, Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrEmpty(label.Text))
                        sb.AppendLine(label.Text);
                    break;
                case Entry entry:
                    var text = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    Input(sb, $"entry: [{text}] ({entry.Placeholder})", typed => entry.Text = typed);
                    break;
                case Button button:
                    Input(sb, "(" + button.Text.Trim() + ")" + (button.IsEnabled ? "" : " disabled"), _ =>
                    {
                        if (button.IsEnabled)
                            button.SendClicked();
                    });
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        sb.AppendLine("(loading...)");
                    break;
                case Image image:
                    var tap = image.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (tap == null)
                        sb.AppendLine("image: " + ImageName(image.Source));
                    else
                        Input(sb, "image: " + ImageName(image.Source), _ => tap.SendTapped(image));
                    break;
                case WebView web:
                    _webView = web;
                    var source = (web.Source as UrlWebViewSource)?.Url;
                    if (!_addresses.TryGetValue(web, out var address) || address[0] != source)
                        _addresses[web] = address = new[] { source, source };
                    sb.AppendLine("web: " + address[1]);
                    break;
                case ListView list:
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (var i = 0; i < cells.Count; i++)
                    {
                        var row = i;
                        var cell = cells[i];
                        Input(sb, "row:", _ => list.NotifyRowTapped(row, cell));
                        var inner = new StringBuilder();
                        if (cell is ViewCell viewCell)
                            RenderView(inner, viewCell.View);
                        foreach (var line in inner.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries))
                            sb.AppendLine("    " + line);
                    }
                    break;
                case Layout<Xamarin.Forms.View> layout:
                    foreach (var child in layout.Children)
                        RenderView(sb, child);
                    break;
                case ContentView content:
                    RenderView(sb, content.Content);
                    break;
                case ScrollView scroll:
                    RenderView(sb, scroll.Content);
                    break;
            }
        }

        void Input(StringBuilder sb, string text, Action<string> act)
        {
            _inputs.Add(act);
            sb.AppendLine($"[{_inputs.Count}] {text}");
        }

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case StreamImageSource stream:
                    // An embedded resource: its name is the string the stream's maker holds.
                    object maker = stream.Stream;
                    while (maker is Delegate made)
                    {
                        var values = made.Target?.GetType().GetFields().Select(f => f.GetValue(made.Target)).ToList() ?? new List<object>();
                        maker = values.OfType<string>().FirstOrDefault() ?? (object)values.OfType<Delegate>().FirstOrDefault();
                    }
                    return maker as string ?? "stream";
                default:
                    return "none";
            }
        }

        static string DrawableName(int id)
        {
            return typeof(TalvaNia.Droid.Resource.Drawable).GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name ?? id.ToString();
        }

        /// <summary>
        /// Carries out one command the user typed.
        /// </summary>
        public void Run(string line)
        {
            // The user acts on what the screen shows now.
            Refresh();
            var command = line.Split(' ', 2);
            var argument = command.Length > 1 ? command[1].Trim() : "";
            switch (command[0])
            {
                case "tap":
                case "type":
                    var parts = argument.Split(' ', 2);
                    if (!int.TryParse(parts[0], out var number) || number < 1 || number > _inputs.Count)
                        Console.WriteLine($"Phone: there is no element {parts[0]} on the screen.");
                    else if (command[0] == "type" && parts.Length < 2)
                        Console.WriteLine("Phone: type takes a number and the text to type.");
                    else
                        _inputs[number - 1](command[0] == "type" ? parts[1] : null);
                    break;
                case "menu":
                    if (_app?.MainPage is MasterDetailPage master)
                        master.IsPresented = !master.IsPresented;
                    else
                        Console.WriteLine("Phone: this screen has no side menu.");
                    break;
                case "back":
                    Back();
                    break;
                case "link":
                    FollowLink(argument);
                    break;
                case "home":
                    ActivityThread.MoveToBackground();
                    break;
                case "open":
                    ActivityThread.MoveToForeground();
                    break;
                case "push":
                case "pushdata":
                    var message = argument.Split('|', 2);
                    var title = message[0].Trim();
                    var body = message.Length > 1 ? message[1].Trim() : "";
                    FirebaseMessagingService.Deliver(command[0] == "push"
                        ? new RemoteMessage(new RemoteMessage.Notification(title, body), new Dictionary<string, string>())
                        : new RemoteMessage(null, new Dictionary<string, string> { { "title", title }, { "body", body } }));
                    break;
                default:
                    Console.WriteLine("Phone: unknown command. Commands: tap N, type N TEXT, menu, back, link URL, home, open, push TITLE | BODY, pushdata TITLE | BODY, wait SECONDS, quit.");
                    break;
            }
        }

        void Back()
        {
            if (_alerts.Count > 0)
                Answer(_alerts[0], false);
            else if (PopupNavigation.PopupStack.Count > 0)
                PopupNavigation.PopupStack.Last().SendBackButtonPressed();
            else if (_modals.Count == 0 && _app.MainPage is MasterDetailPage master && master.IsPresented)
                master.IsPresented = false; // the open drawer takes the back button
            else
                (_modals.LastOrDefault() ?? _app.MainPage).SendBackButtonPressed();
        }

        void FollowLink(string url)
        {
            if (_webView == null || !Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                Console.WriteLine("Phone: link takes an address, on a screen with a web page.");
                return;
            }
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            _webView.SendNavigating(args);
            if (!args.Cancel)
                _addresses[_webView][1] = url;
        }

        // Modal pages, as Forms' Android platform keeps them; the rest of navigation is the
        // NavigationPage's.
        public IReadOnlyList<Page> ModalStack => _modals.ToList();
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            _modals.Add(page);
            return Animation(animated);
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public async Task<Page> PopModalAsync(bool animated)
        {
            var page = _modals.Last();
            _modals.Remove(page);
            await Animation(animated);
            return page;
        }

        // Pages come and go with an animation: the caller goes on once the screen has shown it.
        static Task Animation(bool animated) => animated ? Task.Delay(100) : Task.CompletedTask;

        /// <summary>
        /// These throw NotSupportedException here. Forms' Android platform throws
        /// InvalidOperationException for them and asks for a NavigationPage.
        /// </summary>
        public void InsertPageBefore(Page page, Page before) => throw new NotSupportedException();
        public Task<Page> PopAsync() => throw new NotSupportedException();
        public Task<Page> PopAsync(bool animated) => throw new NotSupportedException();
        public Task PopToRootAsync() => throw new NotSupportedException();
        public Task PopToRootAsync(bool animated) => throw new NotSupportedException();
        public Task PushAsync(Page page) => throw new NotSupportedException();
        public Task PushAsync(Page page, bool animated) => throw new NotSupportedException();
        public void RemovePage(Page page) => throw new NotSupportedException();
    }
}
