/*
 * Starts a desktop Avalonia app with the Fluent theme whose one window holds a wrapping multi-line
 * text box under a row of buttons, each running one CommonUtil helper on the box's text. Open,
 * Paste and Import CSV replace the text with the helper's result, and Open and Import CSV keep the
 * old text when the helper returns null, as the helpers do when the dialog is cancelled.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Themes.Fluent;
using CommonUtil;

namespace Example;

public static class Program
{
    public static void Main(string[] args) =>
        AppBuilder.Configure<App>().UsePlatformDetect().StartWithClassicDesktopLifetime(args);
}

public class App : Application
{
    public override void Initialize() => Styles.Add(new FluentTheme());

    public override void OnFrameworkInitializationCompleted()
    {
        // Only the classic desktop lifetime gets a main window here; any other lifetime starts
        // without one.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.MainWindow = CreateMainWindow();
        }
        base.OnFrameworkInitializationCompleted();
    }

    private static Window CreateMainWindow()
    {
        var box = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap };
        var buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, Margin = new Thickness(8) };

        void AddButton(string label, Func<Task> job)
        {
            var button = new Button { Content = label };
            button.Click += async (_, _) => await job();
            buttons.Children.Add(button);
        }

        AddButton("Open…", async () => box.Text = await FileUtil.OpenFile("txt") ?? box.Text);
        AddButton("Save…", () => FileUtil.SaveFile("note", "txt", box.Text ?? ""));
        AddButton("Copy", () => ClipboardUtil.SetText(box.Text));
        AddButton("Paste", async () => box.Text = await ClipboardUtil.GetText());
        AddButton("Import CSV…", async () => box.Text = await CsvUtil.GetCsvString(await CsvUtil.ImportCsv()) ?? box.Text);

        var panel = new DockPanel();
        // The buttons are docked to the top and added first, so the box, added last, fills the
        // remaining space as the DockPanel's last child.
        DockPanel.SetDock(buttons, Dock.Top);
        panel.Children.Add(buttons);
        panel.Children.Add(box);
        return new Window { Title = "CommonUtil example", Width = 640, Height = 400, Content = panel };
    }
}
