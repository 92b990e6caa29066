/*
 * Sets up the headless Avalonia application for the tests: Picker is registered as the storage
 * provider factory, so every dialog answers from its queue, and a classic desktop lifetime is
 * installed so helpers can find a main window. Tests run one at a time because they share Picker,
 * the clipboard and the main window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Platform;
using Avalonia.Headless;
using CommonUtil.Tests;
using Stubs;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(TestApp))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CommonUtil.Tests;

public class TestApp : Application
{
    public static readonly FilePicker Picker = new();

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<TestApp>()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions())
        .With<IStorageProviderFactory>(Picker);

    public override void RegisterServices()
    {
        ApplicationLifetime = new ClassicDesktopStyleApplicationLifetime();
        base.RegisterServices();
    }

    /// <summary>Shows a new window as the desktop lifetime's main window.</summary>
    public static Window ShowMainWindow()
    {
        var window = new Window();
        window.Show();
        ((ClassicDesktopStyleApplicationLifetime)Current.ApplicationLifetime).MainWindow = window;
        return window;
    }
}
