// Stand-in for the Umeng analytics plugin (namespace Umeng): each event is logged through Debug.Log instead of sent.
using System;
using System.Globalization;
using UnityEngine;

namespace Umeng
{
    public class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { Send("StartWithAppKeyAndChannelId", appKey, channelId); }

        // Logs e.g. "Umeng: ProfileSignIn(13800000000)".
        protected static void Send(string evt, params object[] args)
        {
            var parts = new string[args.Length];
            for (int i = 0; i < args.Length; i++) parts[i] = Convert.ToString(args[i], CultureInfo.InvariantCulture);
            Debug.Log("Umeng: " + evt + "(" + string.Join(", ", parts) + ")");
        }
    }

    public class GA : Analytics
    {
        public enum BonusSource { Source2 = 2, Source3, Source4 }

        public static void Buy(string item, int amount, double price) { Send("Buy", item, amount, price); }
        public static void Use(string item, int amount, double price) { Send("Use", item, amount, price); }
        public static void StartLevel(string level) { Send("StartLevel", level); }
        public static void FinishLevel(string level) { Send("FinishLevel", level); }
        public static void FailLevel(string level) { Send("FailLevel", level); }
        public static void ProfileSignIn(string userId) { Send("ProfileSignIn", userId); }
        public static void ProfileSignIn(string userId, string provider) { Send("ProfileSignIn", userId, provider); }
        public static void Bonus(double coin, BonusSource source) { Send("Bonus", coin, source); }
        public static void Bonus(string item, int amount, double price, BonusSource source) { Send("Bonus", item, amount, price, source); }
    }
}
