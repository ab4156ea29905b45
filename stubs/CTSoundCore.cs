// Stand-in for CTSoundCore, the sound device's own library, which cannot be had here. It holds
// only what the program uses: the callback types, the event info, and the device's side of the
// callbacks, which hands a parameter change to every registered callback.
using System.Collections.Generic;

namespace CTSoundCore
{
    public interface ICallback
    {
        void EventCallback(_stEventInfo eventInfo);
    }

    public delegate void EventCallbackHandler(_stEventInfo eventInfo);

    public struct _stEventInfo
    {
        public struct _stCallbackParam
        {
            public uint featureId;
            public uint paramId;
        }

        public struct _stEventData
        {
            public _stCallbackParam callbackParam;
        }

        public _stEventData eventData;
    }

    public static class SoundCore
    {
        private static readonly List<ICallback> callbacks = new List<ICallback>();

        public static void RegisterCallback(ICallback callback)
        {
            lock (callbacks)
                callbacks.Add(callback);
        }

        public static void RaiseEvent(uint featureId, uint paramId)
        {
            _stEventInfo eventInfo = new _stEventInfo();
            eventInfo.eventData.callbackParam.featureId = featureId;
            eventInfo.eventData.callbackParam.paramId = paramId;
            ICallback[] registered;
            lock (callbacks)
                registered = callbacks.ToArray();
            foreach (ICallback callback in registered)
                callback.EventCallback(eventInfo);
        }
    }
}
