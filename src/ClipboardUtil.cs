/*
 * Reads and writes plain text on the system clipboard through the desktop main window. When the
 * app has no classic desktop lifetime, no main window or no clipboard, setting text completes at
 * once and does nothing, and getting text yields an empty string.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using System.Threading.Tasks;

namespace CommonUtil
{
    public class ClipboardUtil
    {
        public static Task SetText(string text)
        {
            if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop && desktop.MainWindow != null)
            {
                return desktop.MainWindow.Clipboard?.SetTextAsync(text) ?? Task.CompletedTask;
            }
            return Task.CompletedTask;
        }

        public static Task<string> GetText()
        {
            if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop && desktop.MainWindow != null)
            {
                return desktop.MainWindow.Clipboard?.GetTextAsync() ?? Task.FromResult("");
            }
            return Task.FromResult("");
        }
    }
}
