/*
 * Links WebView2 browsers with the core. Each registered browser is mapped to a tool id, and
 * messages from a page are forwarded to the core on the main dispatcher under that id. Payloads
 * from the core are run as a script call in every registered browser. The class also reloads all
 * browsers and checks a page file with the core before it is shown.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.UI.Dispatching;
using System.Text.RegularExpressions;

namespace SYNCROOM;

internal class WebCommunicator
{
    private readonly Dictionary<CoreWebView2, string> browsers = [];
    /// <summary>
    /// Allows only letters, digits, '+', '/' and '=', so a payload cannot contain the quote that
    /// closes the script's string literal; an empty string also matches.
    /// </summary>
    private static readonly Regex payloadPattern = new("^[0-9a-zA-Z+/=]*$", RegexOptions.Compiled);
    private const string functionName = "callWeb";
    internal readonly DispatcherQueueController dispatcherController = DispatcherQueueController.CreateOnDedicatedThread();

    ~WebCommunicator()
    {
        dispatcherController.ShutdownQueueAsync();
    }

    internal void Register(CoreWebView2 webView, string toolId)
    {
        browsers[webView] = toolId;
    }

    internal void Unregister(CoreWebView2 webView)
    {
        browsers.Remove(webView);
    }

    internal void CallCore(string payload, CoreWebView2 webView)
    {
        var dq = App.MainDispatcherQueue;
        // Without a main dispatcher the message is dropped.
        if (dq is null) return;

        if (dq.HasThreadAccess)
        {
            if (browsers.ContainsKey(webView))
            {
                CoreInterop.Request(payload, browsers[webView]);
            }
        }
        else
        {
            dq.TryEnqueue(DispatcherQueuePriority.High, () =>
            {
                // The lookup is repeated inside the queued action because the browser may be
                // unregistered before the action runs.
                if (browsers.ContainsKey(webView))
                {
                    CoreInterop.Request(payload, browsers[webView]);
                }
            });
        }
    }

    internal void CallWeb(string payload)
    {
        // A payload the pattern rejects is dropped without notice.
        if (!ValidatePayload(payload)) return;

        foreach (var browser in browsers.Keys)
        {
            browser.ExecuteScriptAsync($"{functionName}('{payload}')");
        }
    }

    internal void ReloadBrowsers()
    {
        foreach (var browser in browsers.Keys)
        {
            browser.Reload();
        }
    }

    private static bool ValidatePayload(string payload)
    {
        try
        {
            return payloadPattern.IsMatch(payload);
        }
        catch
        {
            return false;
        }
    }

    internal bool ValidateContent(Uri uri, CoreWebView2 webView)
    {
        try
        {
            // The file's parent directory is the base that the core checks the file against; an
            // unregistered browser yields false.
            var baseUri = Directory.GetParent(uri.LocalPath)?.FullName;
            if (baseUri is not null && browsers.TryGetValue(webView, out var toolId))
            {
                return CoreInterop.ValidateContent(new Uri(baseUri), uri, toolId);
            }
        }
        catch
        {
            return false;
        }
        return false;
    }
}
