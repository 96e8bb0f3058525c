// The start of the game outside Unity: this program does the engine's part and no more. It starts the game
// server stand-in on a free loopback port, points the game at it (AR_SERVER), builds the objects the "login"
// and "main" scenes' scripts read, types the phone number and password into the login fields, taps login as
// the button would, runs frames until "main" shows the player, and prints what it shows and the log lines.
//   dotnet run --project example -- <phone> <password>     (the demo account 13800000000 / 123456 without them)
// Exit code 0 when signed in, 1 when sign-in failed.
using System;
using System.IO;
using System.Linq;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

static class Program
{
    static LoginScript login;
    static MainScript main;
    static UpdateTopInfo top;

    static T Child<T>(string name, GameObject parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    static string Shown(GameObject label) { return label.GetComponent<Text>().text; }

    static int Main(string[] args)
    {
        string phone = args.Length > 0 ? args[0] : "13800000000", password = args.Length > 1 ? args[1] : "123456";
        var server = GameServer.Server.Start();
        Environment.SetEnvironmentVariable("AR_SERVER", GameServer.Server.Address); // before Global is first read

        // The prefabs Global loads by name.
        foreach (var (name, title, ok) in new[] { ("AlertView", true, true), ("NewAlertView", false, false), ("LoadingView", true, false) })
        {
            AlertViewController alert = Host.MakePrefab(new GameObject(name), name).AddComponent<AlertViewController>();
            alert.msgLabel = Child<Text>("msg", alert.gameObject).gameObject;
            if (title) alert.titleLabel = Child<Text>("title", alert.gameObject).gameObject;
            if (ok) alert.okButton = Child<Button>("ok", alert.gameObject).gameObject;
        }

        Host.RegisterScene("login", () =>
        {
            new GameObject("Canvas");
            GameObject go = new GameObject("Login");
            go.AddComponent<ShareSDK>();
            go.AddComponent<AudioSource>();
            login = go.AddComponent<LoginScript>();
            login.username = Child<InputField>("username");
            login.password = Child<InputField>("password");
            new GameObject("wechatBtn");
        });
        Host.RegisterScene("main", () =>
        {
            new GameObject("Canvas");
            main = Child<MainScript>("Main");
            main.icon = Child<Image>("icon").gameObject;
            main.nameLabel = Child<Text>("nickname").gameObject;
            main.freeButton = new[] { Child<Button>("shop").gameObject, Child<Button>("fight").gameObject };
            main.freeText = new GameObject("freeText");
            top = Child<UpdateTopInfo>("TopInfo");
            top.gold = Child<Text>("gold").gameObject;
            top.ball = Child<Text>("ball").gameObject;
            top.ruby = Child<Text>("ruby").gameObject;
        });

        TextWriter console = Console.Out;
        Console.SetOut(TextWriter.Null); // the log lines are printed at the end, after the player
        SceneManager.LoadScene("login");
        Host.Frame(); // loads the scene
        Host.Frame(); // runs its Start
        login.username.text = phone;
        login.password.text = password;
        login.loginButtonDidClick();
        bool shown = false, failed = false;
        Host.RunUntil(() =>
        {
            shown = SceneManager.GetActiveScene().name == "main" && Shown(main.nameLabel).Length > 0
                && Shown(top.gold).Length > 0 && main.icon.GetComponent<Image>().sprite != null;
            lock (Host.Logs) failed = Host.Logs.Any(l => l.StartsWith("登录失败") || l.StartsWith("error: "));
            return shown || failed;
        }, 15f);
        Console.SetOut(console);
        server.StopAsync().GetAwaiter().GetResult();

        if (shown)
        {
            Console.WriteLine("Signed in as " + phone);
            Console.WriteLine("  nickname: " + Shown(main.nameLabel));
            Console.WriteLine("  gold:     " + Shown(top.gold));
            Console.WriteLine("  balls:    " + Shown(top.ball));
            Console.WriteLine("  gems:     " + Shown(top.ruby));
        }
        else Console.WriteLine("Sign-in failed for " + phone + ": " + string.Join(" / ",
            GameObject.Find("Canvas").GetComponentsInChildren<AlertViewController>().Select(a => a.msg)));
        Console.WriteLine("Log:");
        lock (Host.Logs) foreach (string line in Host.Logs) Console.WriteLine("  " + line);
        return shown ? 0 : 1;
    }
}
