// Part of the stand-in for the game's server: the world's data model, loaded from world.json and held
// in memory for the run, plus the run's own state (sessions, sent codes, fight signs, scan encounters).
// Every read and change happens under World.Gate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServer
{
    public sealed class Versions { public string Current; public string OldestSupported; }

    public sealed class Creature
    {
        public int Id; public string Name; public string FactionName; public string Description;
        [JsonPropertyName("skill_1")] public string Skill1;
        [JsonPropertyName("skill_2")] public string Skill2;
        public int Hp, Atk, SpAtk, Fight, Star;
        public double CatchRate;
        public string Preview => "/img/sprite/" + Id + "/preview.png";
        public string Image => "/img/sprite/" + Id + "/image.png";
        public string CardImg => "/img/sprite/" + Id + "/card.png";
    }

    /// <summary>One of a player's creatures: level, cards held, cards needed for the next level.</summary>
    public sealed class OwnedCreature { public int SpriteId; public int Level = 1; public int Num; public int UpgradeCount = 5; public int CanAtk = 1; }

    public sealed class EggKind
    {
        public int Id; public string Name; public string Image; public int VideoType; public int UnlockNeedTime;
        public int Money; public int SpriteBallCount; public int SpriteId;
    }

    /// <summary>Status 1 waiting, 2 hatching since HatchStarted (unix seconds), 3 hatched.</summary>
    public sealed class Egg { public int Id; public int Kind; public int Status = 1; public long? HatchStarted; }

    public sealed class Gear { public int Id; public string Name; public string Pic; public int NeedCollect; public int SpriteId; }
    public sealed class Badge { public int Id; public string Name; public string Image; public string Description; }
    public sealed class SpriteOffer { public int Id; public int SpriteId; public int NeedGold; }
    public sealed class BallOffer { public int Id; public string Name; public string Image; public int Gold; public int Num; public string Description; }
    public sealed class BoxOffer { public int Id; public int EggKind; public int NeedMasonry; public string Description; }
    public sealed class ShopOffers { public List<SpriteOffer> Sprites = new(); public List<BallOffer> Balls = new(); public List<BoxOffer> Boxes = new(); }

    public sealed class TeamMember { public int Id; public string Name; public int Level; }

    /// <summary>A fight as the challenger (UserId) saw it; Result is "win" or "lose".</summary>
    public sealed class FightEntry
    {
        public int Id; public int UserId; public int EnemyId; public string Result; public bool Friendly; public string Time;
        public int UserFight, EnemyFight;
        public List<TeamMember> UserSprites = new(), EnemySprites = new();
    }

    public sealed class Player
    {
        public int Id; public string Username; public string Password; public string Nickname; public string Avatar;
        public int Gold; public int TreasureNum; public int Masonry; public int Tickets;
        public string QqOpenId; public string WechatUnionId; public string Telephone; public string Email;
        public List<OwnedCreature> Sprites = new();
        public List<int> Team = new();
        public Dictionary<int, int> Gears = new();
        public List<int> Badges = new();
        public List<Egg> Eggs = new();
    }

    public sealed class WorldData
    {
        public Versions Versions; public int UpgradeStep = 5; public string BallImage; public Player NewPlayer;
        public List<Player> Players = new(); public List<int> Ranking = new(); public List<Creature> Creatures = new();
        public ShopOffers Shop = new(); public List<EggKind> EggKinds = new(); public List<Gear> Gears = new();
        public List<Badge> Badges = new(); public List<FightEntry> Fights = new();
    }

    public static class World
    {
        public static readonly object Gate = new object();
        public static WorldData Data;
        /// <summary>Session id (the "sid" cookie) → player id, null for a session nobody has signed in to.</summary>
        public static readonly Dictionary<string, int?> Sessions = new();
        /// <summary>Codes sent by "SMS" or "e-mail": "register:PHONE" or "reset:PLAYER_ID" → 6 digits.</summary>
        public static readonly Dictionary<string, string> Codes = new();
        /// <summary>Fight signs handed out by the enemy info, per (player, opponent).</summary>
        public static readonly Dictionary<(int, int), string> Signs = new();
        /// <summary>The creature a player met in the scan and whether the catch will succeed.</summary>
        public static readonly Dictionary<int, (int SpriteId, bool Success)> Encounters = new();

        static readonly JsonSerializerOptions FileJson = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower, PropertyNameCaseInsensitive = true,
            IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true,
        };

        public static string FilePath
        {
            get
            {
                string beside = Path.Combine(AppContext.BaseDirectory, "world.json");
                return File.Exists(beside) ? beside : Path.Combine(Path.GetDirectoryName(typeof(World).Assembly.Location), "world.json");
            }
        }

        /// <summary>Reads world.json afresh and forgets every session, code, sign and encounter.</summary>
        public static void Load()
        {
            Data = JsonSerializer.Deserialize<WorldData>(File.ReadAllText(FilePath), FileJson);
            foreach (var egg in Data.Players.SelectMany(p => p.Eggs))
                if (egg.Status == 2 && egg.HatchStarted == null) egg.HatchStarted = Now;
            Sessions.Clear(); Codes.Clear(); Signs.Clear(); Encounters.Clear();
        }

        public static long Now => Server.Clock().ToUnixTimeSeconds();

        public static Player PlayerById(int id) => Data.Players.FirstOrDefault(p => p.Id == id);
        public static Creature CreatureById(int id) => Data.Creatures.FirstOrDefault(k => k.Id == id);
        public static OwnedCreature Owned(Player p, int spriteId) => p.Sprites.FirstOrDefault(o => o.SpriteId == spriteId);

        /// <summary>An account is named by its login name, its telephone or its e-mail.</summary>
        public static Player FindAccount(string account)
        {
            if (string.IsNullOrWhiteSpace(account)) return null;
            account = account.Trim();
            return Data.Players.FirstOrDefault(p => p.Username == account || p.Telephone == account
                || (p.Email != null && string.Equals(p.Email, account, StringComparison.OrdinalIgnoreCase)));
        }

        public static Player SessionPlayer(string sid)
        {
            int? id;
            return sid != null && Sessions.TryGetValue(sid, out id) && id != null ? PlayerById(id.Value) : null;
        }

        /// <summary>A card of the creature: one more card when owned, else the creature itself at level 1
        /// (holding one card when bought as a card in the shop).</summary>
        public static void GiveCreature(Player p, int spriteId, bool asCard = false)
        {
            var owned = Owned(p, spriteId);
            if (owned != null) owned.Num++;
            else if (CreatureById(spriteId) != null) p.Sprites.Add(new OwnedCreature { SpriteId = spriteId, Num = asCard ? 1 : 0 });
        }

        /// <summary>1-based place in the ranking, 0 for a player not ranked.</summary>
        public static int Rank(Player p) => Data.Ranking.IndexOf(p.Id) + 1;

        public static int TeamFight(Player p) => p.Team.Sum(id => CreatureById(id)?.Fight ?? 0);

        /// <summary>The egg's status now: a hatching egg whose time is up counts as hatched.</summary>
        public static int EggStatus(Egg egg, out int remaining)
        {
            remaining = 0;
            if (egg.Status != 2) return egg.Status;
            var kind = Data.EggKinds.First(k => k.Id == egg.Kind);
            remaining = (int)Math.Max(0, (egg.HatchStarted ?? Now) + kind.UnlockNeedTime - Now);
            return remaining > 0 ? 2 : 3;
        }

        /// <summary>"Sends" a fresh 6-digit code: keeps it under key and prints it, as a phone or mailbox would show it.</summary>
        public static string SendCode(string key, string to)
        {
            string code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            Codes[key] = code;
            Server.Print(to + ": code " + code);
            return code;
        }

        public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        /// <summary>Lower-case hex MD5 of the UTF-8 text, as ResultController.GetMD5 computes it.</summary>
        public static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

        /// <summary>A list the client posts: "[1,2,3]" or "[{"id":"1","name":"...","level":"3"},...]".</summary>
        public static List<TeamMember> ParseList(string text)
        {
            var list = new List<TeamMember>();
            if (string.IsNullOrWhiteSpace(text)) return list;
            try
            {
                using var doc = JsonDocument.Parse(text);
                if (doc.RootElement.ValueKind != JsonValueKind.Array) return list;
                foreach (var e in doc.RootElement.EnumerateArray())
                {
                    var m = new TeamMember();
                    if (e.ValueKind == JsonValueKind.Object)
                    {
                        m.Id = Number(e, "id"); m.Level = Number(e, "level");
                        if (e.TryGetProperty("name", out var n)) m.Name = Uri.UnescapeDataString(n.ToString());
                    }
                    else m.Id = int.TryParse(e.ToString(), out var id) ? id : 0;
                    list.Add(m);
                }
            }
            catch (JsonException) { }
            return list;
        }

        static int Number(JsonElement e, string key) => e.TryGetProperty(key, out var v) && int.TryParse(v.ToString(), out var n) ? n : 0;
    }
}
