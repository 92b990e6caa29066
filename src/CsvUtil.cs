/*
 * Moves tables of rows, each a dictionary from column name to cell text, to and from CSV with
 * CsvHelper in invariant culture. Writing gathers the union of all row keys in first-seen order as
 * the header, so rows may carry different keys. Reading treats the first record as the header and
 * keys each later field by it. The picker-based methods go through the desktop main window's
 * storage provider and do nothing when there is none or the user cancels. Files are written as
 * UTF-8 with a byte order mark and read as UTF-8.
 */
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using CsvHelper;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace CommonUtil
{
    public static class CsvUtil
    {
        /// <summary>
        /// ファイル保存ダイアログからcsvエクスポート
        /// </summary>
        public static async Task<string> ExportCsv(string title, string fileName, List<Dictionary<string, string>> rows)
        {
            // Stays null when there is no main window or the picker is cancelled, so the return
            // value tells callers whether a file was written.
            string filePath = null;
            // Columns follow first appearance: rows {a,b} and {b,c} give the header a, b, c.
            var headers = new List<string>();

            foreach (var row in rows)
            {
                foreach (var pair in row)
                {
                    if (!headers.Contains(pair.Key))
                    {
                        headers.Add(pair.Key);
                    }
                }
            }

            if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop && desktop.MainWindow != null)
            {
                var res = await desktop.MainWindow.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions()
                {
                    DefaultExtension = "csv",
                    SuggestedFileName = fileName,
                    Title = title,
                    FileTypeChoices = new FilePickerFileType[] { new FilePickerFileType("csv file") { Patterns = new[] { "*.csv" } } },
                });

                if (res != null)
                {
                    // Local path of the chosen file, which is what the method returns.
                    filePath = res.Path.LocalPath;
                    using (var stream = await res.OpenWriteAsync())
                    {
                        // The true argument emits a byte order mark; ImportCsv's StreamReader
                        // detects and drops it, so it does not end up in the first header name.
                        var utf8bom = new UTF8Encoding(true);
                        using (var writer = new StreamWriter(stream, utf8bom))
                        using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture, false))
                        {
                            // ヘッダー行書き込み
                            if (headers.Count > 0)
                            {
                                // Reached only when at least one row has a key; otherwise no
                                // header line is written.
                                foreach (var header in headers)
                                {
                                    csv.WriteField(header);
                                }
                                await csv.NextRecordAsync();
                            }

                            // データ行書き込み
                            foreach (var row in rows)
                            {
                                // With the header a, b, c, the row {b,c} is written as an empty a
                                // cell followed by its b and c values.
                                foreach (var header in headers)
                                {
                                    // 列が不足している場合は空文字
                                    csv.WriteField(row.GetValueOrDefault(header, ""));
                                }
                                await csv.NextRecordAsync();
                            }
                        }
                    }
                }
            }

            return filePath;
        }

        /// <summary>
        /// ファイル選択ダイアログからcsvインポート
        /// </summary>
        public static async Task<List<Dictionary<string, string>>> ImportCsv()
        {
            // Stays empty when there is no main window, the picker is cancelled, or the file holds
            // only a header.
            var rows = new List<Dictionary<string, string>>();
            if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop && desktop.MainWindow != null)
            {
                var files = await desktop.MainWindow.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions()
                {
                    Title = "Open File",
                    AllowMultiple = false,
                    FileTypeFilter = new FilePickerFileType[] { new FilePickerFileType("csv file") { Patterns = new[] { "*.csv" } } },
                });

                // AllowMultiple is false, so only the first picked file is read.
                if (files.Count >= 1)
                {
                    using (var stream = await files[0].OpenReadAsync())
                    {
                        // StreamReader also detects a byte order mark, so files written by
                        // ExportCsv read without a stray character in the first header.
                        using (var reader = new StreamReader(stream, Encoding.UTF8))
                        using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture, false))
                        {
                            var headers = new List<string>();

                            // ヘッダー行読み込み
                            await csv.ReadAsync();
                            // The header's field count fixes how many fields are read from every
                            // data row; extra fields in a longer row are ignored.
                            var columns = csv.ColumnCount;
                            for (int i = 0; i < columns; i++)
                            {
                                string header = csv.GetField(i);
                                headers.Add(header);
                            }

                            // データ行読み込み
                            while (await csv.ReadAsync())
                            {
                                var row = new Dictionary<string, string>();
                                for (int i = 0; i < columns; i++)
                                {
                                    var key = headers[i];
                                    var value = csv.GetField(i);
                                    // Dictionary.Add throws ArgumentException when two header
                                    // names are equal, so a file with duplicate column names
                                    // aborts the import.
                                    row.Add(key, value);
                                }
                                rows.Add(row);
                            }
                        }
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// CSVファイル読み込みのみ
        /// </summary>
        public static async Task<List<Dictionary<string, string>>> ImportCsv(string filePath)
        {
            // Same parsing as the picker overload, but on a path the caller supplies; a missing or
            // locked file surfaces as the FileStream exception.
            var rows = new List<Dictionary<string, string>>();
            // FileShare.ReadWrite lets the file be opened even while another process holds it open
            // for reading or writing.
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) // 書き込み禁止モードで開く
            {
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture, false))
                {
                    var headers = new List<string>();

                    // ヘッダー行読み込み
                    await csv.ReadAsync();
                    // As in the picker overload, the header record fixes the column count for all
                    // data rows.
                    var columns = csv.ColumnCount;
                    for (int i = 0; i < columns; i++)
                    {
                        string header = csv.GetField(i);
                        headers.Add(header);
                    }

                    // データ行読み込み
                    while (await csv.ReadAsync())
                    {
                        var row = new Dictionary<string, string>();
                        for (int i = 0; i < columns; i++)
                        {
                            var key = headers[i];
                            var value = csv.GetField(i);
                            row.Add(key, value);
                        }
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// CSVテキストデータを取得
        /// </summary>
        public static async Task<string> GetCsvString(List<Dictionary<string, string>> rows)
        {
            // Returns null, not an empty string, for an empty list, so callers must check for
            // null.
            if (rows.Count == 0) { return null; }
            var headers = new List<string>();

            foreach (var row in rows)
            {
                foreach (var pair in row)
                {
                    if (!headers.Contains(pair.Key))
                    {
                        headers.Add(pair.Key);
                    }
                }
            }

            // No byte order mark is involved here because the output is a string.
            using (var writer = new StringWriter())
            using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture, false))
            {
                // ヘッダー行書き込み
                foreach (var header in headers)
                {
                    csv.WriteField(header);
                }
                // Unlike ExportCsv, the header record is always ended, so rows that are all empty
                // dictionaries produce a blank first line.
                await csv.NextRecordAsync();

                // データ行書き込み
                foreach (var row in rows)
                {
                    foreach (var header in headers)
                    {
                        // 列が不足している場合は空文字
                        csv.WriteField(row.GetValueOrDefault(header, ""));
                    }
                    // Each row becomes one record, with missing keys written as empty cells as in
                    // ExportCsv.
                    await csv.NextRecordAsync();
                }
                // The text is read from the StringWriter's buffer while the writers are still
                // open.
                return writer.GetStringBuilder().ToString();
            }
        }

        /// <summary>
        /// CsvWriterを取得
        /// </summary>
        public static async Task<CsvWriter> GetCsvWriter(string title, string fileName)
        {
            // Hands back an open writer on the picked file; the caller owns it and must dispose
            // it, which with leaveOpen false also closes the StreamWriter and the file stream.
            if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop && desktop.MainWindow != null)
            {
                var res = await desktop.MainWindow.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions()
                {
                    DefaultExtension = "csv",
                    SuggestedFileName = fileName,
                    Title = title,
                    FileTypeChoices = new FilePickerFileType[] { new FilePickerFileType("csv file") { Patterns = new[] { "*.csv" } } },
                });

                if (res != null)
                {
                    var stream = await res.OpenWriteAsync();
                    var utf8bom = new UTF8Encoding(true);
                    // Headers and records are left entirely to the caller; only the encoding and
                    // culture are fixed here.
                    return new CsvWriter(new StreamWriter(stream, utf8bom), CultureInfo.InvariantCulture, false);
                }
            }
            // Null means no main window or a cancelled picker, so callers must check before
            // writing.
            return null;
        }
    }
}
