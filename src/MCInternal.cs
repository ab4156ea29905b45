/*
 * Relays event callbacks to any number of subscribed handlers, and defines single-bit profile flag
 * constants. EventMonitor implements ICallback. Its EventCallback logs the event's feature and
 * parameter ids, calls whatever handlers are subscribed at that moment, and then logs again.
 * Subscriptions are swapped in without locks using compare-and-exchange, so adds and removes from
 * several threads don't overwrite each other.
 */
using System;
using System.Collections.Generic;
using System.Threading;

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
                EventCallbackHandler expectedHandler;
                EventCallbackHandler currentHandler = this.callbackHandler;
                // Builds the new delegate from a snapshot and stores it only if the field still
                // holds that snapshot. Otherwise CompareExchange returns the newer value and the
                // loop retries with it. For example, if two threads add at once, the one that
                // loses recombines its handler with the winner's result.
                do
                {
                    expectedHandler = currentHandler;
                    EventCallbackHandler combinedHandler = (EventCallbackHandler)Delegate.Combine(expectedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this.callbackHandler, combinedHandler, expectedHandler);
                }
                while (currentHandler != expectedHandler);
            }
            remove
            {
                EventCallbackHandler expectedHandler;
                EventCallbackHandler currentHandler = this.callbackHandler;
                do
                {
                    expectedHandler = currentHandler;
                    // Delegate.Remove returns null once the last handler is gone, so the field
                    // goes back to null and EventCallback skips the call.
                    EventCallbackHandler remainingHandler = (EventCallbackHandler)Delegate.Remove(expectedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this.callbackHandler, remainingHandler, expectedHandler);
                } while (currentHandler != expectedHandler);
            }
        } 

        public void EventCallback(_stEventInfo eventInfo)
        {
            // The parameter id is logged in hexadecimal.
            Util.PrintDebug("EventMonitor Receive: " + eventInfo.eventData.callbackParam.featureId + " + " + eventInfo.eventData.callbackParam.paramId.ToString("X"));

            // The field is copied to a local and read once, so a listener removed on another
            // thread between the check and the call cannot leave it null.
            EventCallbackHandler handler = this.callbackHandler;
            // Handlers run synchronously on the caller's thread, so the finish line is logged only
            // after every handler returns. A throwing handler skips it.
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
        /// Each constant is a distinct bit, so profiles combine with OR and are tested with AND.
        /// For example, 0x01 | 0x10 gives 0x11.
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
