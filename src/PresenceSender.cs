/*
 * Sends presence signals to an activity signal provider that it holds weakly, at most once per
 * throttle duration unless the caller forces a send. The last send time exists only after a send
 * reaches a live provider.
 */
using System;

namespace SYNCROOM
{
    /// <summary>
    /// ユーザー活動状況の送信者
    /// </summary>
    internal class PresenceSender
    {
        /// <summary>
        /// 送信スパン
        /// </summary>
        private readonly TimeSpan throttleDuration;

        /// <summary>
        /// 最後に送信した日時
        /// </summary>
        private DateTime? lastSentDate;
        
        /// <summary>
        /// スロットリングされてるかどうか
        /// </summary>
        private bool IsThrottled
            => !lastSentDate.HasValue
                    ? false
                    : (DateTime.Now - lastSentDate.Value).TotalSeconds < throttleDuration.TotalSeconds;

        /// <summary>
        /// 送信者
        /// </summary>
        private readonly WeakReference<IActivitySignalProvidable> activitySignalProvider = new(null);

        internal PresenceSender(TimeSpan throttleDuration, IActivitySignalProvidable activitySignalProvider)
        {
            this.throttleDuration = throttleDuration;
            this.activitySignalProvider = new WeakReference<IActivitySignalProvidable>(activitySignalProvider);
        }

        /// <summary>
        /// With a 30-second span and a send 10 seconds ago, an unforced call returns false; a
        /// forced call returns true and tries to send. True only means a send was attempted.
        /// </summary>
        internal bool Signal(bool shouldIgnoreThrottling)
        {
            if (shouldIgnoreThrottling || !IsThrottled)
            {
                Signal();
                return true;
            }
            return false;
        }

        private void Signal()
        {
            if (activitySignalProvider.TryGetTarget(out var sender))
            {
                sender.SignalActivity(ActivitySignalType.Presence);
                // The time is recorded only after a live provider receives the signal, so calls
                // made after the provider is collected leave the throttle unchanged.
                lastSentDate = DateTime.Now;
            }
        }
    }
}
