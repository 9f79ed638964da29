// Stand-in for the phone itself: it installs an app, starts it as the phone does, and takes the
// user's taps as commands. Each app runs in a load context of its own, so its static state
// (container, messenger, view models) starts fresh at each start, as a new process would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.SilverlightMediaFramework.Core;
using Web.StandIn;
using WindowsPhone.StandIn;

namespace PhoneHost
{
    public class Phone : IDisposable
    {
        private static readonly Dictionary<string, string> Apps = new Dictionary<string, string>
        {
            { "neurons", "TaldeNex.Neurons" },
            { "ralbezo", "TaldeNex.RalbeZo" },
        };

        private readonly string _assemblyName;
        private readonly string _launchQuery;
        private readonly TextWriter _output;
        private readonly bool _ownsWeb;
        private AppLoadContext _context;
        private Assembly _assembly;
        private PhoneApplicationService _service;
        /// <summary>What the phone keeps of a tombstoned app, serialized: its State, then each page's address and State.</summary>
        private Dictionary<string, KeyValuePair<string, string>> _keptState;
        private List<KeyValuePair<Uri, Dictionary<string, KeyValuePair<string, string>>>> _keptPages;

        public Phone(string app, string launchQuery = null, string storage = null, WebReplacement web = null, TextWriter output = null)
        {
            if (!Apps.TryGetValue(app, out _assemblyName)) throw new ArgumentException("Unknown app " + app + "; installed: " + string.Join(", ", Apps.Keys));
            _launchQuery = launchQuery;
            _output = output;
            _ownsWeb = web == null;
            Web = web ?? new WebReplacement();
            Storage = storage ?? Path.Combine(Path.GetTempPath(), "TaldeNex-phone", app);
        }

        public WebReplacement Web { get; private set; }
        public string Storage { get; private set; }
        public Application App { get; private set; }
        public bool IsRunning { get; private set; }
        /// <summary>Every line the phone printed since the start.</summary>
        public List<string> Printed { get; private set; }

        public PhoneApplicationFrame Frame
        {
            get { return App == null ? null : (PhoneApplicationFrame)App.GetType().GetProperty("RootFrame").GetValue(App); }
        }

        public PhoneApplicationPage Page { get { return Frame == null ? null : Frame.Content as PhoneApplicationPage; } }

        private static System.Windows.Threading.Dispatcher Dispatcher { get { return Deployment.Current.Dispatcher; } }

        /// <summary>Starts the app as the phone does: Application, Launching, the first page.</summary>
        public void Start()
        {
            Printed = new List<string>();
            MessageBox.Shown.Clear();
            Microsoft.Devices.MediaHistory.Reset();
            PhoneLog.Printed -= OnPrinted;
            PhoneLog.Printed += OnPrinted;
            System.IO.IsolatedStorage.IsolatedStorageSettings.Folder = Storage;
            Web.UseAsProxy();
            _keptPages = null;
            Load(() =>
            {
                _service.RaiseLaunching();
                var manifest = XDocument.Parse(ReadResource("Properties/WMAppManifest.xml"));
                var page = manifest.Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
                Frame.Navigate(new Uri("/" + page.TrimStart('/') + (string.IsNullOrEmpty(_launchQuery) ? "" : "?" + _launchQuery), UriKind.Relative));
            });
        }

        /// <summary>A new instance of the app, in a load context of its own: its Application, then what the phone does next.</summary>
        private void Load(Action then)
        {
            Deployment.Reset();
            Dispatcher.UnhandledException += OnUnhandled;
            IsRunning = true;
            _context = new AppLoadContext(_assemblyName);
            _assembly = _context.LoadFromAssemblyName(new AssemblyName(_assemblyName));
            Guard(() =>
            {
                App = (Application)Activator.CreateInstance(_assembly.GetType(_assemblyName + ".App", true));
                _service = PhoneApplicationService.Current;
                then();
            });
            Settle();
        }

        private string ReadResource(string path)
        {
            using (var stream = _assembly.GetManifestResourceStream(path))
                return new StreamReader(stream).ReadToEnd();
        }

        private void OnPrinted(string line)
        {
            Printed.Add(line);
            if (_output != null) _output.WriteLine(line);
        }

        private void Print(string line) { PhoneLog.Print(line); }

        private void OnUnhandled(Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            var handled = false;
            try { handled = App != null && App.RaiseUnhandledException(ex); }
            catch (Exception inner) { ex = inner; }
            if (handled || !IsRunning) return;
            // The phone ends an app that did not handle an exception as Back on its first page does, without Closing.
            End(ex.GetType().Name == "ApplicationExitException" ? "app closed" : "app ended: unhandled " + ex.GetType().Name + ": " + ex.Message);
        }

        /// <summary>The instance ends: Exit, once, and the line that says how.</summary>
        private void End(string line)
        {
            if (App != null) App.RaiseExit();
            IsRunning = false;
            Print(line);
        }

        private void Guard(Action action)
        {
            if (!IsRunning) { Print("the app is not running"); return; }
            try { action(); }
            catch (Exception ex) { OnUnhandled(ex); }
        }

        private void Settle() { Dispatcher.Settle(TimeSpan.FromMilliseconds(150), () => Web.IsBusy); }

        /// <summary>Runs one typed command; false when it is unknown.</summary>
        public bool Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            switch (words[0])
            {
                case "show": Show(); return true;
                case "wait": Wait(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); return true;
                case "tap": Tap(words[1], words.Length > 2 ? int.Parse(words[2]) : (int?)null); return true;
                case "type":
                    var enter = words.Last() == "enter" && words.Length > 2;
                    Type(words[1], string.Join(" ", words.Skip(2).Take(words.Length - 2 - (enter ? 1 : 0))), enter);
                    return true;
                case "appbar": AppBar(int.Parse(words[1])); return true;
                case "back": Back(); return true;
                case "browse": Browse(words[1], words[2]); return true;
                case "deactivate": Deactivate(); return true;
                case "activate": Activate(); return true;
                case "tombstone": Tombstone(); return true;
                default: return false;
            }
        }

        public void Wait(double seconds)
        {
            if (!IsRunning) return;
            Dispatcher.Advance(TimeSpan.FromSeconds(seconds), TimeSpan.FromMilliseconds(150), () => Web.IsBusy);
        }

        /// <summary>The named element on the page, or null (printed: the user finds nothing to tap).</summary>
        public object Find(string name)
        {
            var found = Page == null ? null : Page.FindName(name);
            if (found == null && IsRunning) Print("nothing named " + name + " on this page");
            return found;
        }

        /// <summary>Taps a named element; on a list, its item at the index.</summary>
        public void Tap(string name, int? index = null)
        {
            var element = Find(name);
            if (element == null) return;
            Guard(() =>
            {
                var selector = element as Selector;
                var items = element as ItemsControl;
                if (index.HasValue && selector != null) selector.SelectedIndex = index.Value;
                else if (index.HasValue && items != null) items.Containers[index.Value].RaiseTap();
                else ((UIElement)element).RaiseTap();
            });
            Settle();
        }

        public void Type(string name, string text, bool pressEnter)
        {
            var box = Find(name) as TextBox;
            if (box == null) return;
            Guard(() => box.Type(text, pressEnter));
            Settle();
        }

        public void AppBar(int index)
        {
            var bar = Page == null ? null : Page.ApplicationBar;
            var items = bar == null ? new List<object>() : bar.Buttons.Cast<object>().Concat(bar.MenuItems.Cast<object>()).ToList();
            if (index < 0 || index >= items.Count || !bar.IsVisible) { Print("no app bar button " + index); return; }
            Guard(() => ((ApplicationBarMenuItem)items[index]).PerformClick());
            Settle();
        }

        /// <summary>The hardware Back key; on the first page it closes the app.</summary>
        public void Back()
        {
            Guard(() =>
            {
                if (Frame.PressBack()) return;
                _service.RaiseClosing();
                End("app closed");
            });
            Settle();
        }

        public void Browse(string name, string url)
        {
            var browser = Find(name) as WebBrowser;
            if (browser == null) return;
            Guard(() => browser.Navigate(new Uri(url)));
            Settle();
        }

        public void Deactivate()
        {
            Guard(() =>
            {
                Print("app deactivated");
                Frame.LeaveApp();
                _service.RaiseDeactivated();
            });
            Settle();
        }

        /// <summary>
        /// Switches away, then the phone ends the instance (no Closing), keeping its State and each
        /// page's address and State, serialized as the phone keeps them.
        /// </summary>
        public void Tombstone()
        {
            Deactivate();
            Guard(() =>
            {
                _keptState = Keep(_service.State);
                _keptPages = Frame.Journal().Select(p => new KeyValuePair<Uri, Dictionary<string, KeyValuePair<string, string>>>(p.Key, Keep(p.Value))).ToList();
                End("app tombstoned");
            });
        }

        /// <summary>
        /// Back to the app: the same instance, or after a tombstone a new one that gets its State,
        /// Activated, and the top page's address with that page's State.
        /// </summary>
        public void Activate()
        {
            if (_keptPages != null) { Reactivate(); return; }
            Guard(() =>
            {
                Print("app activated");
                _service.RaiseActivated(true);
                Frame.ReturnToApp();
            });
            Settle();
        }

        private void Reactivate()
        {
            var pages = _keptPages;
            _keptPages = null;
            Load(() =>
            {
                foreach (var pair in Bring(_keptState)) _service.State[pair.Key] = pair.Value;
                Print("app activated");
                _service.RaiseActivated(false);
                Frame.Restore(pages.Select(p => new KeyValuePair<Uri, IDictionary<string, object>>(p.Key, Bring(p.Value))).ToList());
            });
        }

        /// <summary>Each value serialized as the phone does it (DataContractSerializer), with its type's name.</summary>
        private static Dictionary<string, KeyValuePair<string, string>> Keep(IDictionary<string, object> values)
        {
            return values.ToDictionary(p => p.Key, p =>
            {
                if (p.Value == null) return new KeyValuePair<string, string>(null, null);
                var text = new StringWriter();
                using (var writer = XmlWriter.Create(text)) new DataContractSerializer(p.Value.GetType()).WriteObject(writer, p.Value);
                return new KeyValuePair<string, string>(p.Value.GetType().AssemblyQualifiedName, text.ToString());
            });
        }

        /// <summary>The kept values read back, with the types of the new instance.</summary>
        private IDictionary<string, object> Bring(Dictionary<string, KeyValuePair<string, string>> kept)
        {
            var values = new Dictionary<string, object>();
            foreach (var pair in kept)
            {
                if (pair.Value.Key == null) { values[pair.Key] = null; continue; }
                var type = System.Type.GetType(pair.Value.Key, name => _context.LoadFromAssemblyName(name), null, true);
                using (var reader = XmlReader.Create(new StringReader(pair.Value.Value)))
                    values[pair.Key] = new DataContractSerializer(type).ReadObject(reader);
            }
            return values;
        }

        /// <summary>Prints what a person would see: the page, its named elements, states and app bar.</summary>
        public void Show()
        {
            if (!IsRunning || Page == null) { Print("screen: (no app)"); return; }
            var page = Page;
            Print("screen: " + page.Path);
            var names = page.NameScope ?? new Dictionary<string, object>();
            foreach (var pair in names)
            {
                var text = Describe(pair.Value);
                if (text != null) Print("  " + pair.Key + ": " + text);
            }
            foreach (var element in new FrameworkElement[] { page }.Concat(page.Descendants()))
            {
                var groups = element.GetValue(VisualStateManager.VisualStateGroupsProperty) as IList;
                if (groups == null) continue;
                foreach (VisualStateGroup group in groups)
                    Print("  state " + group.Name + ": " + (group.CurrentState == null ? "(none)" : group.CurrentState.Name));
            }
            if (page.ApplicationBar != null && page.ApplicationBar.IsVisible)
            {
                int i = 0;
                foreach (ApplicationBarMenuItem button in page.ApplicationBar.Buttons.Cast<object>().Concat(page.ApplicationBar.MenuItems.Cast<object>()))
                    Print("  appbar " + i++ + ": " + button.Text + (button.IsEnabled ? "" : " (disabled)"));
            }
        }

        private static string Describe(object element)
        {
            var framework = element as FrameworkElement;
            var hidden = "";
            // Hidden when it, or anything that holds it, is collapsed.
            for (var e = framework; e != null; e = e.Parent) if (e.Visibility == Visibility.Collapsed) hidden = " (hidden)";
            if (element is TextBlock) return "\"" + ((TextBlock)element).Text + "\"" + hidden;
            if (element is TextBox) return "text box \"" + ((TextBox)element).Text + "\"" + hidden;
            if (element is ButtonBase) return "button " + Texts(framework) + (((ButtonBase)element).IsEnabled ? "" : " (disabled)") + hidden;
            if (element is Image) return "image " + Source(((Image)element).Source) + hidden;
            if (element is MediaElement) return "media " + ((MediaElement)element).CurrentState + " " + ((MediaElement)element).Source + hidden;
            if (element is WebBrowser) return "web browser " + ((WebBrowser)element).Source + hidden;
            if (element is SMFPlayer)
            {
                var player = (SMFPlayer)element;
                var item = player.Playlist == null ? null : player.Playlist.FirstOrDefault();
                return "player " + player.PlayState + " " + (item == null ? "" : item.Title + " " + item.MediaSource) + hidden;
            }
            if (element is Panorama) return ((Panorama)element).Items.Count + " panorama items" + hidden;
            if (element is ItemsControl)
            {
                var items = (ItemsControl)element;
                var lines = items.Containers.Select((c, i) => "\n    [" + i + "] " + Texts(c)).ToList();
                var selected = element is Selector ? " selected " + ((Selector)element).SelectedIndex : "";
                return items.Containers.Count + " items" + selected + hidden + string.Concat(lines);
            }
            if (element is ProgressBar) return "progress bar" + hidden;
            return null;
        }

        private static string Source(System.Windows.Media.ImageSource source)
        {
            var bitmap = source as BitmapImage;
            if (bitmap != null && bitmap.UriSource != null) return bitmap.UriSource.OriginalString + (AppFiles.IsMissing(bitmap.UriSource) ? " (missing)" : "");
            return bitmap != null && bitmap.ByteCount > 0 ? "(downloaded, " + bitmap.ByteCount + " bytes)" : "(none)";
        }

        /// <summary>The texts and image sources an element holds, joined.</summary>
        private static string Texts(FrameworkElement element)
        {
            var parts = new List<string>();
            foreach (var e in new[] { element }.Concat(element.Descendants()))
            {
                if (e is TextBlock && !string.IsNullOrEmpty(((TextBlock)e).Text)) parts.Add(((TextBlock)e).Text);
                else if (e is ContentControl && ((ContentControl)e).Content is string) parts.Add((string)((ContentControl)e).Content);
                else if (e is Image) parts.Add("image " + Source(((Image)e).Source));
            }
            return string.Join(" | ", parts);
        }

        /// <summary>The phone lets in what is on its way, then ends a running app when it is put away.</summary>
        public void Dispose()
        {
            Settle();
            if (IsRunning && App != null) App.RaiseExit();
            IsRunning = false;
            PhoneLog.Printed -= OnPrinted;
            if (_ownsWeb) Web.Dispose();
        }

        /// <summary>
        /// Loads the app and the packages it brings; the platform stand-in and .NET come from the
        /// phone, shared.
        /// </summary>
        private class AppLoadContext : AssemblyLoadContext
        {
            private readonly string _folder = AppContext.BaseDirectory;

            public AppLoadContext(string name) : base(name) { }

            protected override Assembly Load(AssemblyName assemblyName)
            {
                if (assemblyName.Name == typeof(Application).Assembly.GetName().Name) return null;
                var path = Path.Combine(_folder, assemblyName.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
