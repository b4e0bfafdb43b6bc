/*
 * Opens the login page from CoreInterop.LoginUri through the shell, so the system's default
 * handler shows it; a null URI or a failed launch is silently ignored.
 */
using System.Diagnostics;
using Microsoft.Graphics.Display;

namespace SYNCROOM;

internal class LoginProvider
{
    internal static void PresentForm()
    {
        try
        {
            var loginUri = CoreInterop.LoginUri;
            if (loginUri is not null)
            {
                var processInfo = new ProcessStartInfo(loginUri.ToString()) { UseShellExecute = true };
                Process.Start(processInfo);
            }
        }
        catch
        {
        }
    }
}
