// Stand-in for ShareSDK's Unity plugin (cn.sharesdk.unity3d): sign-in and sharing answered from accounts the host puts on the device.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { Unknown = 0, WeChat = 22, QQ = 24 }
    public enum ResponseState { Success = 1, Fail = 2, Cancel = 3 }
    public enum ContentType { Image = 2 }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);
        public EventHandler authHandler;
        public EventHandler showUserHandler;
        public EventHandler shareHandler;

        // Host API: the accounts signed in on "the device", one per platform (e.g. QQ: {"userID": ...},
        // WeChat: {"unionid": ...}). Cleared by Host.Reset.
        public static readonly Dictionary<PlatformType, Hashtable> DeviceAccounts = new Dictionary<PlatformType, Hashtable>();
        // Host API: when set, the next answer (auth, user info or share) has this state instead (e.g. Cancel); then it clears.
        public static ResponseState? NextAnswer;

        static int lastReqID;
        static List<Action> queued = new List<Action>(), due = new List<Action>();

        static ShareSDK()
        {
            Host.Resetting += () => { DeviceAccounts.Clear(); NextAnswer = null; queued.Clear(); due.Clear(); };
            // Answers come on a later frame: queued during frame N, delivered at the Tick of frame N+1.
            Host.Tick += () =>
            {
                var now = due; due = queued; queued = new List<Action>();
                foreach (var a in now) Host.Guard(a);
            };
        }

        public bool IsClientValid(PlatformType type) { return DeviceAccounts.ContainsKey(type); }

        public int Authorize(PlatformType type) { return Answer(() => authHandler, type, Account(type)); }
        public int GetUserInfo(PlatformType type) { return Answer(() => showUserHandler, type, Account(type)); }
        public void CancelAuthorize(PlatformType type) { }

        public Hashtable GetAuthInfo(PlatformType type)
        {
            Hashtable a;
            return DeviceAccounts.TryGetValue(type, out a) ? new Hashtable(a) : new Hashtable();
        }

        // Shares at once (no picker to show): Success with the content's fields.
        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            var type = platforms != null && platforms.Length > 0 ? platforms[0] : PlatformType.Unknown;
            return Answer(() => shareHandler, type, new Hashtable(content.GetParams()));
        }

        static Hashtable Account(PlatformType type)
        {
            Hashtable a;
            return DeviceAccounts.TryGetValue(type, out a) ? new Hashtable(a) : null;
        }

        // Queues the report; the handler is read at delivery time, and a destroyed component gets nothing.
        int Answer(Func<EventHandler> handler, PlatformType type, Hashtable data)
        {
            int id = ++lastReqID;
            var state = data != null ? ResponseState.Success : ResponseState.Fail;
            if (NextAnswer.HasValue) { state = NextAnswer.Value; NextAnswer = null; }
            if (state != ResponseState.Success)
                data = new Hashtable { { "msg", state == ResponseState.Fail ? "no " + type + " account on this device" : "cancelled" },
                                       { "error_code", -1 }, { "stack", "" } };
            if (state == ResponseState.Fail) data["error_msg"] = data["msg"];
            queued.Add(() =>
            {
                if (this == null) return;
                var h = handler();
                if (h != null) h(id, state, type, data);
            });
            return id;
        }
    }

    public class ShareContent
    {
        readonly Hashtable fields = new Hashtable();
        public void SetText(string text) { fields["text"] = text; }
        public void SetImageUrl(string url) { fields["imageUrl"] = url; }
        public void SetTitle(string title) { fields["title"] = title; }
        public void SetShareType(int type) { fields["type"] = type; }
        public Hashtable GetParams() { return fields; }
    }
}
