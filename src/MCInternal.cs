using System;
using System.Collections.Generic;

using CTSoundCore;

namespace Meltazo
{
    #region class Event Monitor
    class EventMonitor : ICallback
    {
        private EventCallbackHandler callbackHandler;
        public event EventCallbackHandler CallbackHandler
        {
            add
            {
                EventCallbackHandler handler2;
                EventCallbackHandler callbackHandler1 = this.callbackHandler;
                do
                {
                    handler2 = callbackHandler1;
                    EventCallbackHandler handler3 = (EventCallbackHandler)System.Delegate.Combine(handler2, value);
                    // CompareExchange publishes the combined delegate only if no other thread
                    // changed the field since it was read; otherwise the loop retries with the
                    // newer value, so concurrent subscriptions are never lost.
                    callbackHandler1 = System.Threading.Interlocked.CompareExchange<EventCallbackHandler>(ref this.callbackHandler, handler3, handler2);
                }
                while (callbackHandler1 != handler2);
            }
            remove
            {
                EventCallbackHandler handler2;
                EventCallbackHandler callbackHandler1 = this.callbackHandler;
                do
                {
                    handler2 = callbackHandler1;
                    // Delegate.Remove returns a new list and leaves the current one intact, so a
                    // handler already running keeps the invocation list it started with.
                    EventCallbackHandler handler3 = (EventCallbackHandler)System.Delegate.Remove(handler2, value);
                    callbackHandler1 = System.Threading.Interlocked.CompareExchange<EventCallbackHandler>(ref this.callbackHandler, handler3, handler2);
                } while (callbackHandler1 != handler2);
            }
        } 

        public void EventCallback(_stEventInfo eventInfo)
        {
            Util.PrintDebug("EventMonitor Receive: " + eventInfo.eventData.callbackParam.featureId + " + " + eventInfo.eventData.callbackParam.paramId.ToString("X"));

            // The field is copied to a local and read once, so a listener removed on another
            // thread between the check and the call cannot leave it null.
            EventCallbackHandler handler = this.callbackHandler;
            if( handler != null )
                handler(eventInfo);

            Util.PrintDebug("EventMonitor finish: " + eventInfo.eventData.callbackParam.featureId + " + " + eventInfo.eventData.callbackParam.paramId.ToString("X"));
        }
    }
    #endregion


    /// <summary>
    /// These THX Profile consts are duplicated here for the convenience of GUI writers.
    /// </summary>
    class CTSoundCoreConst
    {
        /// <summary>
        /// Each profile flag is a distinct bit, so several can be combined with OR, e.g. CMSS3D |
        /// XBASS = 0x21.
        /// </summary>
        public const uint THX_HW_PROFILE_CMSS3D = 0x00000001;
        public const uint THX_HW_PROFILE_DIALOG_PLUS = 0x00000002;
        public const uint THX_HW_PROFILE_SVM = 0x00000004;
        public const uint THX_HW_PROFILE_CRYSTALIZER = 0x00000008;
        public const uint THX_HW_PROFILE_GRAPHIC_EQ = 0x00000010;
        public const uint THX_HW_PROFILE_XBASS = 0x00000020;
        public const uint THX_HW_PROFILE_BASS_MANAGEMENT = 0x00000040;
        public const uint THX_HW_PROFILE_SPEAKER_ENHANCEMENT = 0x00000080;

    };
}
