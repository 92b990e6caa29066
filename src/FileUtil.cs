/*
 * Wraps Avalonia's storage picker dialogs for a classic desktop app. Each picker method first
 * finds the main window of the current application lifetime. It then builds save or open options
 * whose file-type filters turn an extension such as "txt" into a "*.txt" pattern, shows the
 * dialog, and writes, reads or only reports the chosen file. When there is no desktop lifetime, no
 * main window or no picked file, the methods fall through to a null result or do nothing, so
 * callers must check for null. A cached name-to-Encoding lookup and a helper that shows a file in
 * the platform file manager sit alongside the dialogs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;

namespace CommonUtil;

public static class FileUtil
{

    /// <summary>
    /// Returns (file name, local path) of the file written, or (null, null) when nothing was saved.
    /// The text is written as UTF-8 with no byte order mark, because Encoding.UTF8.GetBytes returns
    /// only the encoded characters.
    /// </summary>
    public static async Task<(string, string)> SaveFile(string fileName, string extension, string content)
    {
        // Picker dialogs need a top-level window, and here only the classic desktop lifetime
        // supplies one, as MainWindow.
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
        {
            var window = lifetime.MainWindow;
            if (window != null)
            {
                var options = new FilePickerSaveOptions
                {
                    DefaultExtension = extension,
                    SuggestedFileName = fileName,
                    Title = "Save File",
                    FileTypeChoices =
                    [
                        new FilePickerFileType($"{extension} file")
                        {
                            Patterns = [$"*.{extension}"]
                        }
                    ]
                };
                var file = await window.StorageProvider.SaveFilePickerAsync(options);
                if (file is not null)
                {
                    // await using disposes the stream after the return tuple is built, so the file
                    // is closed as the method leaves.
                    await using var stream = await file.OpenWriteAsync();
                    var bytes = Encoding.UTF8.GetBytes(content);
                    stream.Write(bytes);
                    // Path.LocalPath gives a plain OS path rather than the file: URI text.
                    return (file.Name, file.Path.LocalPath);
                }
            }
        }

        // Reached when there is no desktop lifetime or main window, or when the picker gives back
        // no file.
        return (null, null);
    }

    /// <summary>
    /// Follows the same dialog and result rules as the text overload, but writes the bytes
    /// unchanged.
    /// </summary>
    public static async Task<(string, string)> SaveFile(string fileName, string extension, byte[] bytes)
    {
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
        {
            var window = lifetime.MainWindow;
            if (window != null)
            {
                var options = new FilePickerSaveOptions
                {
                    DefaultExtension = extension,
                    SuggestedFileName = fileName,
                    Title = "Save File",
                    FileTypeChoices =
                    [
                        new FilePickerFileType($"{extension} file")
                        {
                            Patterns = [$"*.{extension}"]
                        }
                    ]
                };
                var file = await window.StorageProvider.SaveFilePickerAsync(options);
                if (file is not null)
                {
                    await using var stream = await file.OpenWriteAsync();
                    stream.Write(bytes);
                    return (file.Name, file.Path.LocalPath);
                }
            }
        }

        return (null, null);
    }

    /// <summary>
    /// Leaves the writing to the caller. The returned stream is open on the chosen file and the
    /// caller must dispose it; null means no file was chosen. extensions needs at least one entry,
    /// since the first one is the default extension and an empty array throws at extensions[0].
    /// </summary>
    public static async Task<Stream> SaveFile(string fileName, string[] extensions)
    {
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
        {
            var window = lifetime.MainWindow;
            if (window != null)
            {
                var options = new FilePickerSaveOptions
                {
                    DefaultExtension = extensions[0],
                    SuggestedFileName = fileName,
                    Title = "Save File"
                };
                var fileTypeChoices = new List<FilePickerFileType>();
                foreach (var item in extensions)
                {
                    fileTypeChoices.Add(new FilePickerFileType($"{item} file")
                    {
                        Patterns = ["*." + item]
                    });
                }

                options.FileTypeChoices = fileTypeChoices;
                var file = await window.StorageProvider.SaveFilePickerAsync(options);
                if (file is not null)
                {
                    return await file.OpenWriteAsync(); 
                }
            }
        }

        return null;
    }
    
    /// <summary>
    /// Lets the caller offer several formats. After the dialog, the chosen file's extension selects
    /// the format, and action writes the content for it into an open stream; that stream is
    /// disposed once action's task completes. When the dialog is cancelled or the extension is not
    /// in the list, nothing is written and no error is raised.
    /// </summary>
    public static async Task SaveFile(string fileName, string defaultExtension, List<string> extensions,
        Func<Stream, string, Task> action)
    {
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
        {
            var window = lifetime.MainWindow;
            if (window != null)
            {
                var fileTypeChoices = new List<FilePickerFileType>();
                foreach (var item in extensions)
                {
                    fileTypeChoices.Add(new FilePickerFileType($"{item} file")
                    {
                        Patterns = ["*." + item]
                    });
                }
                var options = new FilePickerSaveOptions
                {
                    DefaultExtension = defaultExtension,
                    SuggestedFileName = fileName,
                    Title = "Save File",
                    FileTypeChoices = fileTypeChoices
                };
                var file = await window.StorageProvider.SaveFilePickerAsync(options);
                if (file is not null)
                {
                    var path = file.Path.ToString();
                    // Takes the text after the last dot, so report.csv gives "csv". For a name
                    // with no dot, LastIndexOf returns -1, the whole path comes back, and it fails
                    // the next check.
                    var format = path.Substring(path.LastIndexOf('.') + 1);
                    // List.Contains compares exactly: a file saved as REPORT.CSV gives "CSV",
                    // which does not match "csv", so action is skipped.
                    if (extensions.Contains(format))
                    {
                        await using var stream = await file.OpenWriteAsync();
                        await action.Invoke(stream, format);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Has the user pick a save location and returns its local path, or null. A write stream is
    /// opened on the file and disposed before returning, and nothing is written to it.
    /// </summary>
    public static async Task<string> CreateFile(string fileName,string extension)
    {
       if(Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
        {
           var window=lifetime.MainWindow;
           if(window!=null)
           {
               var options = new FilePickerSaveOptions
               {
                   DefaultExtension = extension,
                   SuggestedFileName = fileName,
                   Title = "Save File",
                   FileTypeChoices = [
                       new FilePickerFileType(extension+" file")
                       {
                           Patterns = ["*."+extension]
                       }
                   ]
               };
               var file = await window.StorageProvider.SaveFilePickerAsync(options);
               if (file is not null)
               {
                   await using var stream = await file.OpenWriteAsync();
                   return file.Path.LocalPath;
               }
           }
       }

       return null;
    }

    /// <summary>
    /// Returns (name, text, local path) of the file picked, or a tuple of three nulls. The
    /// extensions become the dialog's filters.
    /// </summary>
    public static async Task<Tuple<string, string, string>> OpenFile(string[] extensions, Encoding encoding)
    {
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
        {
            var window = lifetime.MainWindow;
            if (window != null)
            {
                var options = new FilePickerOpenOptions { Title = "Open File", AllowMultiple = false };
                var fileTypeChoices = new List<FilePickerFileType>();
                foreach (var item in extensions)
                {
                    fileTypeChoices.Add(new FilePickerFileType(item + " file")
                    {
                        Patterns = ["*." + item]
                    });
                }

                options.FileTypeFilter = fileTypeChoices;
                var files = await window.StorageProvider.OpenFilePickerAsync(options);
                // AllowMultiple = false keeps the list to one entry; a list with no entries falls
                // through to the null tuple.
                if (files.Count >= 1)
                {
                    await using var stream = await files[0].OpenReadAsync();
                    // The text is decoded with encoding, but with this StreamReader constructor a
                    // byte order mark at the start of the file takes precedence.
                    using var reader = new StreamReader(stream, encoding);
                    var content = await reader.ReadToEndAsync();
                    return Tuple.Create(files[0].Name, content, files[0].Path.LocalPath);
                }
            }
        }

        return Tuple.Create<string, string, string>(null, null, null);
    }

    /// <summary>
    /// Text-only shortcut that uses one extension and UTF-8 decoding, and returns null when no file
    /// is picked.
    /// </summary>
    public static async Task<string> OpenFile(string extension)
    {
        var (_, content, _) = await OpenFile(new[] { extension }, Encoding.UTF8);
        return content;
    }

    /// <summary>
    /// Shows the same dialog as OpenFile but reads nothing; returns only the local path, or null.
    /// </summary>
    public static async Task<string> OpenFilePath(string[] extensions)
    {
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
        {
            var window = lifetime.MainWindow;
            if (window != null)
            {
                var options = new FilePickerOpenOptions { Title = "Open File", AllowMultiple = false };
                var fileTypeChoices = new List<FilePickerFileType>();
                foreach (var item in extensions)
                {
                    fileTypeChoices.Add(new FilePickerFileType(item + " file")
                    {
                        Patterns = ["*." + item]
                    });
                }

                options.FileTypeFilter = fileTypeChoices;
                var files = await window.StorageProvider.OpenFilePickerAsync(options);
                if (files.Count >= 1)
                {
                    return files[0].Path.LocalPath;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the local path of the folder picked, or null.
    /// </summary>
    public static async Task<string> OpenFolderAsync()
    {
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
        {
            var window = lifetime.MainWindow;
            if (window != null)
            {
                var options = new FolderPickerOpenOptions { Title = "Select a Folder", AllowMultiple = false };
                var folders = await window.StorageProvider.OpenFolderPickerAsync(options);
                if (folders.Count >= 1)
                {
                    return folders[0].Path.LocalPath;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Keyed by the exact name passed in, so "UTF-8" and "utf-8" are separate entries, and only the
    /// former takes the UTF-8 branch. A name that Encoding.GetEncoding rejects throws before
    /// anything is added.
    /// </summary>
    private static readonly Dictionary<string, Encoding> Encodings = new Dictionary<string, Encoding>();

    /// <summary>
    /// "UTF-8" maps to UTF-8 without a byte order mark. Other names go to Encoding.GetEncoding,
    /// which throws for names it does not know. A null or blank name also gives UTF-8 without a byte
    /// order mark.
    /// </summary>
    public static Encoding GetEncoding(string encoding)
    {
        // Dictionary keys cannot be null, so null is stored under the empty string, which then
        // takes the UTF-8 branch.
        encoding ??= "";
        if (!Encodings.ContainsKey(encoding))
        {
            Encodings.Add(encoding,
                encoding == "UTF-8" || string.IsNullOrWhiteSpace(encoding)
                    ? new UTF8Encoding(false)
                    : Encoding.GetEncoding(encoding));
        }

        return Encodings[encoding];
    }

    /// <summary>
    /// Shows the file in the platform's file manager. On Windows, Explorer opens with the file
    /// selected; on macOS, open -R reveals it in Finder; on Linux, only its folder is opened
    /// through xdg-open. On any other platform nothing happens.
    /// </summary>
    public static void RevealInFileManager(string filePath)
    {
        // A directory path also fails File.Exists, so only existing files get past this point,
        // before any process is started.
        if (!File.Exists(filePath))
        {
            throw new FileNotFoundException("File does not exist", filePath);
        }

        ProcessStartInfo psi = null;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // The path sits in quotes inside the single argument string, so spaces in it do not
            // split it.
            psi = new ProcessStartInfo("explorer.exe", $"/select,\"{filePath}\"")
            {
                UseShellExecute = true
            };
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            psi = new ProcessStartInfo("open")
            {
                UseShellExecute = false
            };
            // ArgumentList passes each entry as its own argument, so the path needs no quoting.
            psi.ArgumentList.Add("-R");
            psi.ArgumentList.Add(filePath);
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // xdg-open opens a location rather than selecting a file, so the containing folder is
            // passed.
            string directory = Path.GetDirectoryName(filePath);
            psi = new ProcessStartInfo("xdg-open")
            {
                UseShellExecute = false
            };
            psi.ArgumentList.Add(directory);
        }

        if (psi != null)
        {
            // Process.Start can return null, hence the null check. Disposing the Process object
            // releases its handle only, and the launched program keeps running.
            Process.Start(psi)?.Dispose();
        }
    }
}
