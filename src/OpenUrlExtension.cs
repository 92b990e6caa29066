/*
 * Opens an http or https URL with the system's default handler. The string is checked first, then
 * handed to the shell on Windows, to xdg-open on Linux or to open on macOS. Invalid input, any
 * other platform and any exception all end with nothing happening.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CommonUtil
{
    public static class OpenUrlExtension
    {
       private static bool IsValidUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return false;

            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
                return false;

            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return false;

            // Only http and https pass, so file: or mailto: links are never launched.
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
        }


        public static void OpenUrl(this string url)
        {
            try
            {
                if(!IsValidUrl(url)) return;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    
                    using Process process = new Process();
                    // With UseShellExecute, Windows opens the URL with its registered handler
                    // instead of treating it as a program.
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.FileName = url;
                    process.Start();
                    
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                   
                    Process.Start("xdg-open", url)?.Dispose();
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                   
                    Process.Start("open", url)?.Dispose();
                }
            }
            catch (Exception)
            {
               
            }
        }
    }
}
