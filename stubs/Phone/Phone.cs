// Stand-in for the Android phone the app runs on: it starts the app as MainApplication does, gives it a UI
// thread, Preferences, SecureStorage and Connectivity, shows alerts and pages as text and takes commands
// as touches. It draws nothing: a page is printed as the views a user would read.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using ZXing;
using ZXing.Net.Maui.Controls;

namespace WMSMobile.Phone;

/// <summary>
/// Runs the app without a screen, on a UI thread of its own, with Preferences and SecureStorage
/// kept in JSON files, switchable connectivity and alerts printed as text. Commands such as type,
/// tap, pick or scan are run through Do, which performs them on that thread and waits for the work
/// they start to settle. After each known command the current page is printed as the views a user
/// would read.
/// </summary>
public sealed class Phone : IDisposable
{
    readonly UiThread _ui = new();
    readonly TextWriter _screen;
    readonly PhoneConnectivity _connectivity = new();
    StringBuilder _printed = new();
    Shell _shell = null!;

    /// <summary>Starts the app; Preferences and SecureStorage are kept in files in dataFolder.</summary>
    public Phone(string dataFolder, TextWriter screen)
    {
        _screen = screen;
        Directory.CreateDirectory(dataFolder);
        DispatcherProvider.SetCurrent(new UiDispatcher(_ui));
        SetPlatform(typeof(Preferences), "SetDefault", new FileStore(Path.Combine(dataFolder, "preferences.json")));
        SetPlatform(typeof(SecureStorage), "SetDefault", new FileStore(Path.Combine(dataFolder, "securestorage.json")));
        SetPlatform(typeof(Connectivity), "SetCurrent", _connectivity);
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new FontSizes());
        Do(() =>
        {
            var mauiApp = MauiProgram.CreateMauiApp();
            var context = new MauiContext(new PhoneServices(mauiApp.Services, ShowAlert));
            var app = (Application)mauiApp.Services.GetRequiredService<IApplication>();
            app.PageAppearing += (_, page) => page.IsPlatformEnabled = true;
            var window = (Window)((IApplication)app).CreateWindow(new ActivationState(context));
            _shell = (Shell)window.Page!;
            _shell.IsPlatformEnabled = true;
            foreach (var (element, handler) in new (IElement, IElementHandler)[] { (window, new WindowHandler()), (_shell, new ViewNoScreenHandler()) })
            {
                handler.SetMauiContext(context);
                element.Handler = handler;
            }
            var content = (IShellContentController)_shell.CurrentItem.CurrentItem.CurrentItem;
            ((IPageController)content.GetOrCreateContent()).SendAppearing();
        });
    }

    /// <summary>Runs one command, waits until the app has settled and returns what the phone printed.</summary>
    public string Run(string command)
    {
        _printed = new StringBuilder();
        Print($"> {command}");
        var (verb, rest) = command.IndexOf(' ') is var i and > 0 ? (command[..i], command[(i + 1)..]) : (command, "");
        switch (verb)
        {
            case "type": Do(() => Type(rest, false)); break;
            case "enter": Do(() => Type(rest, true)); break;
            case "tap": Do(() => Tap(rest)); break;
            case "toggle": Do(() => Find<Switch>().First().IsToggled ^= true); break;
            case "pick": Do(() => Pick(rest)); break;
            case "scan": Scan(rest); break;
            case "back": Do(() => _shell.GoToAsync("..")); break;
            case "offline": Do(() => _connectivity.Change(NetworkAccess.None)); break;
            case "online": Do(() => _connectivity.Change(NetworkAccess.Internet)); break;
            case "show": Do(() => { }); break;
            default: Print($"Comando desconocido: {verb}"); return _printed.ToString();
        }
        Do(PrintPage);
        return _printed.ToString();
    }

    public void Dispose() => _ui.Stop();

    static void SetPlatform(Type type, string method, object implementation) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [implementation]);

    void Print(string line)
    {
        _printed.AppendLine(line);
        _screen.WriteLine(line);
    }

    /// <summary>Runs the action on the UI thread, then waits until the work it started has settled.</summary>
    void Do(Action action)
    {
        _ui.Send(_ =>
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Print($"! {ex.Message}");
            }
        }, null);
        _ui.Settle();
        if (_ui.TakeError() is { } error)
            Print($"! La app falló: {error}");
    }

    Task<bool> ShowAlert(Page page, AlertArguments alert)
    {
        // The alert is answered with its first button.
        Print($"[Alerta] {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
        alert.SetResult(alert.Accept != null);
        return Task.FromResult(alert.Accept != null);
    }

    Page CurrentPage => _shell.CurrentPage;

    /// <summary>The visible views of the current page, in the order they are laid out.</summary>
    IEnumerable<T> Find<T>() => Views(CurrentPage).OfType<T>();

    static IEnumerable<Element> Views(Element element)
    {
        if (element is VisualElement { IsVisible: false })
            yield break;
        yield return element;
        var children = element is CollectionView list ? Items(list) : ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>();
        foreach (var child in children)
            foreach (var view in Views(child))
                yield return view;
    }

    /// <summary>A CollectionView's items drawn from its ItemTemplate, or its EmptyView.</summary>
    static IEnumerable<Element> Items(CollectionView list)
    {
        var items = list.ItemsSource?.Cast<object>().ToList() ?? [];
        if (items.Count == 0 && list.EmptyView is View empty)
            return [empty];
        return items.Select(item =>
        {
            var view = (View)list.ItemTemplate.CreateContent();
            view.BindingContext = item;
            return (Element)view;
        });
    }

    void PrintPage()
    {
        Print($"== {(string.IsNullOrEmpty(CurrentPage.Title) ? _shell.Title : CurrentPage.Title)} ==");
        foreach (var view in Views(CurrentPage))
        {
            var line = view switch
            {
                Label { Text.Length: > 0 } label => label.Text,
                Entry entry => $"[{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}]",
                Button button => $"<{button.Text}>",
                Switch toggle => $"Interruptor: {(toggle.IsToggled ? "sí" : "no")}",
                Picker picker => $"{{{picker.Title} {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "")}}}",
                RadioButton radio => $"({(radio.IsChecked ? "x" : " ")}) {radio.Content}",
                CameraBarcodeReaderView camera => $"[Cámara{(camera.IsDetecting ? ": buscando código" : "")}]",
                _ => null
            };
            if (line != null)
                Print(line);
        }
    }

    /// <summary>Finds the view whose name starts the text, and returns it with the rest of the text.</summary>
    (T, string) Named<T>(string text, Func<T, string?> name)
    {
        foreach (var view in Find<T>())
        {
            var label = name(view);
            if (string.IsNullOrEmpty(label))
                continue;
            foreach (var candidate in new[] { label, label.TrimEnd('.') })
                if (text.Equals(candidate, StringComparison.OrdinalIgnoreCase) || text.StartsWith(candidate + " ", StringComparison.OrdinalIgnoreCase))
                    return (view, text[Math.Min(text.Length, candidate.Length + 1)..]);
        }
        throw NotOnScreen(text);
    }

    static InvalidOperationException NotOnScreen(string text) => new($"No hay \"{text}\" en esta pantalla.");

    void Type(string text, bool pressReturn)
    {
        var (entry, typed) = Named<Entry>(text, e => e.Placeholder);
        // One key at a time, as a keyboard does, so behaviors see each keystroke.
        entry.Text = "";
        foreach (var key in typed)
            entry.Text += key;
        if (pressReturn)
            entry.SendCompleted();
    }

    void Tap(string text)
    {
        var radio = Find<RadioButton>().FirstOrDefault(r => string.Equals(r.Content?.ToString(), text, StringComparison.OrdinalIgnoreCase));
        if (radio != null)
            radio.IsChecked = true;
        else
            (Find<Button>().FirstOrDefault(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase))
                ?? throw NotOnScreen(text)).SendClicked();
    }

    void Pick(string text)
    {
        var (picker, item) = Named<Picker>(text, p => p.Title);
        picker.SelectedIndex = picker.Items.IndexOf(item);
    }

    /// <summary>Shows the camera a Code 128 label of the code; the camera hands its frame on off the UI thread.</summary>
    void Scan(string code)
    {
        var camera = Find<CameraBarcodeReaderView>().FirstOrDefault();
        if (camera is null)
        {
            Print($"! {NotOnScreen("Cámara").Message}");
            return;
        }
        var label = new BarcodeWriterPixelData
        {
            Format = BarcodeFormat.CODE_128,
            Options = { Width = 400, Height = 120, Margin = 10 },
        }.Write(code);
        Task.Run(() => camera.OnFrame(label.Pixels, label.Width, label.Height)).Wait();
        Do(() => { });
    }

    /// <summary>The phone's UI thread: runs posted work in order and counts what is still under way.</summary>
    sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object?)> _queue = new();
        readonly Thread _thread;
        Exception? _error;
        int _busy;

        public UiThread()
        {
            _thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var (work, state) in _queue.GetConsumingEnumerable())
                {
                    try
                    {
                        work(state);
                    }
                    catch (Exception ex)
                    {
                        _error = ex;
                    }
                    Interlocked.Decrement(ref _busy);
                }
            }) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object? state)
        {
            Interlocked.Increment(ref _busy);
            _queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object? state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            Post(s => { try { d(s); } finally { done.Set(); } }, state);
            done.Wait();
        }

        public override void OperationStarted() => Interlocked.Increment(ref _busy);

        public override void OperationCompleted() => Interlocked.Decrement(ref _busy);

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Waits until nothing has been under way for a moment, or 30 seconds have passed.</summary>
        public void Settle()
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            for (int idle = 0; idle < 5 && DateTime.UtcNow < until; Thread.Sleep(20))
                idle = Volatile.Read(ref _busy) == 0 ? idle + 1 : 0;
        }

        public Exception? TakeError() => Interlocked.Exchange(ref _error, null);

        public void Stop() => _queue.CompleteAdding();
    }

    sealed class UiDispatcher(UiThread ui) : IDispatcher, IDispatcherProvider
    {
        public bool IsDispatchRequired => !ui.IsCurrent;

        public bool Dispatch(Action action)
        {
            ui.Post(_ => action(), null);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            ui.OperationStarted();
            Task.Delay(delay).ContinueWith(_ =>
            {
                Dispatch(action);
                ui.OperationCompleted();
            });
            return true;
        }

        /// <summary>
        /// Unlike MAUI's dispatchers, which hand back a working timer, this one throws, so any code
        /// that asks the dispatcher for a timer fails on this phone.
        /// </summary>
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException("El teléfono no tiene temporizadores.");

        public IDispatcher GetForCurrentThread() => this;
    }

    /// <summary>Preferences or SecureStorage: one JSON file of keys and values.</summary>
    sealed class FileStore(string file) : IPreferences, ISecureStorage
    {
        Dictionary<string, string> Load() =>
            File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))! : [];

        void Change(Action<Dictionary<string, string>> change)
        {
            lock (this)
            {
                var values = Load();
                change(values);
                // Values go to disk as plain JSON, also for SecureStorage, whose platform version
                // encrypts what it stores.
                File.WriteAllText(file, JsonSerializer.Serialize(values));
            }
        }

        static string Key(string key, string? sharedName) => $"{sharedName}/{key}";

        public bool ContainsKey(string key, string? sharedName = null) => Load().ContainsKey(Key(key, sharedName));

        public void Remove(string key, string? sharedName = null) => Change(v => v.Remove(Key(key, sharedName)));

        /// <summary>
        /// Clears every key whatever sharedName is given, unlike MAUI's
        /// Preferences.Clear(sharedName), which clears only that shared store.
        /// </summary>
        public void Clear(string? sharedName = null) => Change(v => v.Clear());

        public void Set<T>(string key, T value, string? sharedName = null) => Change(v =>
        {
            if (value is null)
                v.Remove(Key(key, sharedName));
            else
                v[Key(key, sharedName)] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)!;
        });

        public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
            Load().TryGetValue(Key(key, sharedName), out var value)
                ? (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture)
                : defaultValue;

        public Task<string?> GetAsync(string key) => Task.FromResult(Get<string?>(key, null));

        public Task SetAsync(string key, string value)
        {
            Set(key, value);
            return Task.CompletedTask;
        }

        public bool Remove(string key)
        {
            Remove(key, null);
            return true;
        }

        public void RemoveAll() => Clear();
    }

    sealed class PhoneConnectivity : IConnectivity
    {
        public NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.WiFi];

        public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;

        public void Change(NetworkAccess access)
        {
            NetworkAccess = access;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(access, ConnectionProfiles));
        }
    }

    /// <summary>The app's services, and the phone's alert dialog under the key the pages ask for.</summary>
    sealed class PhoneServices(IServiceProvider services, Func<Page, AlertArguments, Task<bool>> alert)
        : IServiceProvider, IKeyedServiceProvider
    {
        public object? GetService(Type serviceType) => services.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) =>
            serviceKey as string == "Microsoft.Maui.Controls.DisplayAlert" ? alert
                : ((IKeyedServiceProvider)services).GetKeyedService(serviceType, serviceKey);

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType}.");
    }

    /// <summary>The phone's text sizes for the named sizes that XAML uses ("Large", ...).</summary>
    sealed class FontSizes : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro or NamedSize.Caption => 12,
            NamedSize.Medium or NamedSize.Body or NamedSize.Subtitle => 16,
            NamedSize.Large or NamedSize.Title => 22,
            NamedSize.Header => 28,
            _ => 14,
        };
    }

    sealed class WindowHandler() : ElementHandler<IWindow, object>(ElementHandler.ElementMapper)
    {
        protected override object CreatePlatformElement() => new();
    }

    sealed class ViewNoScreenHandler() : ViewHandler<IView, object>(ViewHandler.ViewMapper)
    {
        protected override object CreatePlatformView() => new();
    }
}
