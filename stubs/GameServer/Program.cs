// Stands in for the game's HTTP server (the three bases in src/Global.cs: domain, zendenixAPI and
// get_session_url), which can't be had. A minimal API over the world in world.json, held in memory for
// the run, answering in exactly the shapes the client scripts read. It also stands in for the SMS and
// e-mail senders (codes are printed) and for the image host (every image is a small blank PNG).
// Run it with `dotnet run --project stubs/GameServer -- http://127.0.0.1:5080`, or start it in-process
// with GameServer.Server.Start(). Demo account: 13800000000 / 123456.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public static class Server
    {
        /// <summary>The address the last started server is bound to, e.g. "http://127.0.0.1:41234".</summary>
        public static string Address { get; private set; }

        /// <summary>Every line the server printed to its console (the codes it "sends", ...). Lock it to read while running.</summary>
        public static List<string> Printed = new List<string>();

        /// <summary>The draws of the scan (which creature, whether it can be caught); a test may seed it.</summary>
        public static Random Random = new Random();

        /// <summary>The time eggs hatch by; a test may move it on.</summary>
        public static Func<DateTimeOffset> Clock = () => DateTimeOffset.UtcNow;

        static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAYAAACp8Z5+AAAAD0lEQVR42mP4jwYYSBcAAHg8P8HhlZXvAAAAAElFTkSuQmCC");

        /// <summary>Builds and starts the server on a loopback address (port 0: a free one) and returns it.</summary>
        public static WebApplication Start(string url = "http://127.0.0.1:0")
        {
            lock (World.Gate) if (World.Data == null) World.Load();
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Logging.AddConsole();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            var app = builder.Build();

            app.MapGet("/img/{**path}", () => Results.Bytes(Png, "image/png"));
            app.MapGet("/", () => Results.Text("Game server stand-in\n"));
            Auth.Map(app);
            Account.Map(app);
            Library.Map(app);
            Scan.Map(app);
            Shop.Map(app);
            Bag.Map(app);
            Eggs.Map(app);
            Rank.Map(app);

            app.StartAsync().GetAwaiter().GetResult();
            Address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return app;
        }

        /// <summary>Reloads world.json and forgets sessions, codes, signs and encounters.</summary>
        public static void ResetWorld()
        {
            lock (World.Gate) World.Load();
        }

        public static void Print(string line)
        {
            lock (Printed) Printed.Add(line);
            Console.WriteLine(line);
        }

        public static void Main(string[] args)
        {
            string url = "http://127.0.0.1:5080";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--urls" && i + 1 < args.Length) url = args[++i];
                else if (args[i].StartsWith("--urls=")) url = args[i].Substring(7);
                else if (args[i].StartsWith("http")) url = args[i];
            }
            var app = Start(url);
            Console.WriteLine("Game server stand-in on " + Address + " (demo account 13800000000 / 123456)");
            app.WaitForShutdown();
        }
    }
}
