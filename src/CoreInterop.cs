/*
 * Wraps the engine's exported functions for login, URI commands, requests and content checks;
 * strings cross as UTF-8, and Uri arguments go out as their AbsoluteUri text. A request carries a
 * JSON payload and a tool id and returns nothing. The typed Request overload puts together a
 * ServiceCommand under the general-action transaction and serializes it, so callers such as
 * MainWindow and the tests never write the JSON themselves.
 */
using System.Runtime.InteropServices;
using System.Text.Json;

namespace SYNCROOM;

internal static class CoreInterop
{
    [DllImport(UriConfig.Interop.CoreLibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void CoreInterop_login();

    /// <summary>
    /// Returns a pointer to UTF-8 text; PtrToStringUTF8 turns a zero pointer into null, and a
    /// string that is not an absolute address makes new Uri throw.
    /// </summary>
    [DllImport(UriConfig.Interop.CoreLibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern nint CoreInterop_loginUri();

    [DllImport(UriConfig.Interop.CoreLibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void CoreInterop_runUriCommand([MarshalAs(UnmanagedType.LPUTF8Str)] string command);

    [DllImport(UriConfig.Interop.CoreLibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void CoreInterop_request(
        [MarshalAs(UnmanagedType.LPUTF8Str)] string payload, [MarshalAs(UnmanagedType.LPUTF8Str)] string toolId);

    /// <summary>
    /// Returns an int: ValidateContent treats any nonzero value as valid, so both 1 and -1 give
    /// true.
    /// </summary>
    [DllImport(UriConfig.Interop.CoreLibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int CoreInterop_validateContent(
        [MarshalAs(UnmanagedType.LPUTF8Str)] string baseUri, [MarshalAs(UnmanagedType.LPUTF8Str)] string uri,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string toolId);

    internal static void Login() => CoreInterop_login();

    /// <summary>
    /// Null when the engine gives no address.
    /// </summary>
    internal static Uri? LoginUri => Marshal.PtrToStringUTF8(CoreInterop_loginUri()) is { } uri ? new Uri(uri) : null;

    internal static void RunUriCommand(string command) => CoreInterop_runUriCommand(command);

    /// <summary>
    /// The engine answers through BroadcasterInterop's callbacks.
    /// </summary>
    internal static void Request(string payload, string toolId) => CoreInterop_request(payload, toolId);

    internal static bool ValidateContent(Uri baseUri, Uri uri, string toolId)
        => CoreInterop_validateContent(baseUri.AbsoluteUri, uri.AbsoluteUri, toolId) != 0;

    /// <summary>
    /// Builds and sends a command of the shell's own, as the main window's tool; the type hint
    /// follows the value.
    /// </summary>
    internal static void Request(string serviceId, int widgetId, string entityId, ServiceCommand.Operation operation, object? value = null)
    {
        // Value is boxed as object, so the switch sees its runtime type: 3 gives Integer, true
        // gives Boolean, a file path gives String, and null or any other type, such as a double,
        // gives Null.
        var command = new ServiceCommand
        {
            ServiceId = serviceId,
            WidgetId = widgetId,
            EntityId = entityId,
            TransactionId = Identifier.Transaction.generalAction,
            OperationRawValue = (int)operation,
            Value = value,
            TypeHintRawValue = (int)(value switch
            {
                bool => ServiceCommand.TypeHint.Boolean,
                int => ServiceCommand.TypeHint.Integer,
                string => ServiceCommand.TypeHint.String,
                _ => ServiceCommand.TypeHint.Null,
            }),
        };
        Request(JsonSerializer.Serialize(command), Identifier.Tool.System);
    }
}
