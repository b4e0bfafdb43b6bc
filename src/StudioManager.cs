/*
 * Watches Studio service notifications for chat message lists and remembers the id of the newest
 * message. When a list arrives whose last id differs from the one already remembered, it posts a
 * request to flash the chat tool's window.
 */
using System.Text.Json;
using CommonAPI.Services;

namespace SYNCROOM;

internal class StudioManager
{
    /// <summary>
    /// Values follow declaration order from 0, and notifications are matched by their int value, so
    /// inserting or reordering members shifts every later id.
    /// </summary>
    internal enum WidgetId
    {
        undefined = 0x00,
        Enter,
        Exit,
        Property,
        Link,
        IsOwner,
        Tweet,
        Reconnect,
        ClientIds,
        MemberIndex,
        MemberEntryIndex,
        MemberState,
        UserId,
        Nickname,
        Avatar,
        Part,
        CheckInTime,
        IsRoomConnection,
        RoomConnectionInvitations,
        InviteRoomConnection,
        CancelRoomConnection,
        AcceptRoomConnection,
        DeclineRoomConnection,
        RoomConnectionId,
        ExitRoomConnection,
        SendChatMessage,
        ChatMessages,
        EjectConnectedRoom,
        IsLinkRoomOwner,
        ClickLinkCopy,
        LogSelectedSong,
        ChatDraft,
        ChatReadContext,
    }

    internal int? ChatLastId { get; private set; } = null;
    internal StudioManager()
    {
        Broadcaster.ServiceSubscription += OnPosted;
    }

    private void OnPosted(Broadcaster.ServiceNotificationEventArgs args)
    {
        if (args.Notification.ServiceId != Identifier.Service.Studio)
        {
            return;
        }
        if (args.Notification.WidgetId == (int)WidgetId.ChatMessages && args.Notification.Error.Code == Services.Success)
        {
            try
            {
                var valueJson = args.Notification.Value?.GetString();
                if (valueJson != null)
                {
                    var chatMessageList = JsonSerializer.Deserialize<ChatMessageList>(valueJson);
                    if (chatMessageList.Messages is { Length: > 0 })
                    {
                        var lastChatId = chatMessageList.Messages.Last().Id;
                        // A flash needs a previously known id, so the first list received, or the
                        // first after an empty one, only records the id. For example, last ids 5
                        // then 7 flash once, while 5 then 5 do not.
                        if (lastChatId != null && ChatLastId != null && ChatLastId != lastChatId)
                        {
                            RequestFlashWindow(Identifier.Tool.Chat);
                        }
                        ChatLastId = lastChatId;
                    }
                    else
                    {
                        // A missing or empty message array clears the id, so the next non-empty
                        // list does not flash.
                        ChatLastId = null;
                    }
                }
            }
            catch {}
        }
    }

    private void RequestFlashWindow(string id)
    {
        try
        {
            Broadcaster.Post(new Notification
            {
                Key = NotificationKey.FlashWindowRequested,
                Object = id,
            });
        }
        catch {}
    }
}
