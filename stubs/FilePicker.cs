// Stand-in for the desktop's file dialog, for tests only: each open, save or folder picker takes
// the next path the test queued, as a user's choice, and is cancelled when none is queued.
// Its items work over the real file system, with only the members the library calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Platform.Storage;

namespace Stubs;

public class FilePicker : IStorageProviderFactory, IStorageProvider
{
    private readonly Queue<string> _choices = new();

    /// <summary>Queues the path that the next picker answers with.</summary>
    public void Choose(string path) => _choices.Enqueue(path);

    public IStorageProvider CreateProvider(TopLevel topLevel) => this;

    private PickedItem Next() => _choices.Count > 0 ? new PickedItem(_choices.Dequeue()) : null;

    private IReadOnlyList<PickedItem> NextList() => Next() is { } item ? [item] : [];

    public bool CanOpen => true;

    public bool CanSave => true;

    public bool CanPickFolder => true;

    /// <summary>
    /// The options are ignored in this stub, so filters, title and multiple selection have no
    /// effect and the answer is at most one queued path, whereas the real dialog applies the
    /// options to what the user may pick.
    /// </summary>
    public Task<IReadOnlyList<IStorageFile>> OpenFilePickerAsync(FilePickerOpenOptions options) =>
        Task.FromResult<IReadOnlyList<IStorageFile>>(NextList());

    /// <summary>
    /// The suggested name and file types in the options are ignored here, so the queued path comes
    /// back as is, whatever its extension, where a real save dialog starts from the suggested name.
    /// </summary>
    public Task<IStorageFile> SaveFilePickerAsync(FilePickerSaveOptions options) =>
        Task.FromResult<IStorageFile>(Next());

    public Task<SaveFilePickerResult> SaveFilePickerWithResultAsync(FilePickerSaveOptions options) =>
        throw new NotSupportedException();

    public Task<IReadOnlyList<IStorageFolder>> OpenFolderPickerAsync(FolderPickerOpenOptions options) =>
        Task.FromResult<IReadOnlyList<IStorageFolder>>(NextList());

    public Task<IStorageBookmarkFile> OpenFileBookmarkAsync(string bookmark) => throw new NotSupportedException();

    public Task<IStorageBookmarkFolder> OpenFolderBookmarkAsync(string bookmark) => throw new NotSupportedException();

    public Task<IStorageFile> TryGetFileFromPathAsync(Uri filePath) => throw new NotSupportedException();

    public Task<IStorageFolder> TryGetFolderFromPathAsync(Uri folderPath) => throw new NotSupportedException();

    public Task<IStorageFolder> TryGetWellKnownFolderAsync(WellKnownFolder wellKnownFolder) =>
        throw new NotSupportedException();

    /// <summary>A chosen file or folder at a real path.</summary>
    private class PickedItem(string path) : IStorageFile, IStorageFolder
    {
        public string Name => System.IO.Path.GetFileName(path);

        public Uri Path => new(System.IO.Path.GetFullPath(path));

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(path));

        public Task<Stream> OpenWriteAsync() => Task.FromResult<Stream>(new FileStream(path, FileMode.Create));

        public void Dispose()
        {
        }

        public bool CanBookmark => throw new NotSupportedException();

        public Task<StorageItemProperties> GetBasicPropertiesAsync() => throw new NotSupportedException();

        public Task<string> SaveBookmarkAsync() => throw new NotSupportedException();

        public Task<IStorageFolder> GetParentAsync() => throw new NotSupportedException();

        public Task DeleteAsync() => throw new NotSupportedException();

        public Task<IStorageItem> MoveAsync(IStorageFolder destination) => throw new NotSupportedException();

        public IAsyncEnumerable<IStorageItem> GetItemsAsync() => throw new NotSupportedException();

        public Task<IStorageFolder> GetFolderAsync(string name) => throw new NotSupportedException();

        public Task<IStorageFile> GetFileAsync(string name) => throw new NotSupportedException();

        public Task<IStorageFile> CreateFileAsync(string name) => throw new NotSupportedException();

        public Task<IStorageFolder> CreateFolderAsync(string name) => throw new NotSupportedException();
    }
}
