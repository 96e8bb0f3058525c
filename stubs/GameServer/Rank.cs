// Part of the stand-in for the game's server: the ranking, search, an opponent's team with the fight
// sign, the fight result and the fight log (PKListController, InitalEnemyController, ResultController,
// PKLogController).
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static class Rank
    {
        static object Row(Call c, Player p) => new
        {
            user_id = p.Id, sort = World.Rank(p), total_fight = World.TeamFight(p), self = p.Id == c.Me.Id ? "1" : "0",
            user = new { avatar = c.Url(p.Avatar), nickname = p.Nickname },
        };

        static List<object> Rows(Call c, IEnumerable<Player> players) =>
            players.Where(p => World.Rank(p) > 0).OrderBy(World.Rank).Select(p => Row(c, p)).ToList();

        public static void Map(WebApplication app)
        {
            Api.Map(app, "GET", "/rank", true, c =>
            {
                if (c.Me.Team.Count == 0) return Reply.Fail(201, "你还没有设置出战阵营,先去红外档案设置阵营吧!");
                return Reply.Ok(new { ticket = c.Me.Tickets, rank_list = Rows(c, World.Data.Players) });
            });

            Api.Map(app, "POST", "/rank/search", true, c =>
            {
                string text = (c["nickname"] ?? "").Trim();
                return Reply.Ok(new { rank_list = Rows(c, World.Data.Players.Where(p => text.Length > 0 && p.Nickname.Contains(text))) });
            });

            // The opponent's team, and a fresh sign for this challenge: the result must carry md5(sign + result).
            Api.Map(app, "GET", "/rank/enemy/info/{id}", true, c =>
            {
                int id;
                var enemy = int.TryParse(c.Route("id"), out id) ? World.PlayerById(id) : null;
                if (enemy == null || enemy.Team.Count == 0) return Reply.Fail(404, "对手不存在");
                if (enemy.Id == c.Me.Id) return Reply.Fail(202, "不能挑战自己");
                string sign = World.NewToken();
                World.Signs[(c.Me.Id, enemy.Id)] = sign;
                var team = enemy.Team.Select(sid =>
                {
                    var k = World.CreatureById(sid);
                    return new
                    {
                        sprite_id = k.Id, name = k.Name, level = World.Owned(enemy, sid)?.Level ?? 1, fight = k.Fight,
                        hp = k.Hp, atk = k.Atk, sp_atk = k.SpAtk, faction_name = k.FactionName,
                    };
                }).ToList();
                return Reply.Ok(new { fight_sign = sign, enemy_sprites = team, total_fight = World.TeamFight(enemy), sort = World.Rank(enemy) });
            });

            Api.Map(app, "POST", "/rank/fight/challenge", true, c => Result(c, false));
            Api.Map(app, "POST", "/rank/fight/friendly", true, c => Result(c, true));

            // The player's fights, newest first, seen from the player's side (a defender's win reads "战胜").
            Api.Map(app, "GET", "/rank/record", true, c =>
            {
                var mine = World.Data.Fights.Where(f => f.UserId == c.Me.Id || f.EnemyId == c.Me.Id).OrderByDescending(f => f.Id);
                return Reply.Ok(mine.Select(f =>
                {
                    bool mySide = f.UserId == c.Me.Id;
                    var me = World.PlayerById(mySide ? f.UserId : f.EnemyId);
                    var other = World.PlayerById(mySide ? f.EnemyId : f.UserId);
                    bool won = (f.Result == "win") == mySide;
                    return new
                    {
                        id = f.Id,
                        user = new { avatar = c.Url(me?.Avatar), nickname = me?.Nickname },
                        enemy = new { avatar = c.Url(other?.Avatar), nickname = other?.Nickname },
                        user_sprite_list = Members(mySide ? f.UserSprites : f.EnemySprites),
                        enemy_sprite_list = Members(mySide ? f.EnemySprites : f.UserSprites),
                        user_fight_value = mySide ? f.UserFight : f.EnemyFight,
                        enemy_fight_value = mySide ? f.EnemyFight : f.UserFight,
                        result = won ? "战胜" : "战败", friendly = f.Friendly ? 1 : 0, create_time = f.Time,
                    };
                }).ToList());
            });
        }

        static List<object> Members(List<TeamMember> team) =>
            team.Select(m => (object)new { id = m.Id, name = m.Name, level = m.Level }).ToList();

        /// <summary>
        /// sprite_list, result ("win"/"lose"), fight_sign, enemy_id, enemy_sprite_list, enemy_fight_value,
        /// fight_value. Accepted only when fight_sign is md5hex(sign + result) of the sign handed out for this
        /// opponent (used once). A ranked fight takes a ticket; a ranked win swaps ranks with an opponent
        /// ranked above and gives each of the player's fighters a card. Every fight goes in the log.
        /// </summary>
        static object Result(Call c, bool friendly)
        {
            var me = c.Me;
            var enemy = World.PlayerById(c.Int("enemy_id"));
            string result = c["result"], sign;
            if (enemy == null) return Reply.Fail(404, "对手不存在");
            if (result != "win" && result != "lose") return Reply.Fail(400, "战斗结果无效");
            if (!World.Signs.TryGetValue((me.Id, enemy.Id), out sign) || World.Md5(sign + result) != (c["fight_sign"] ?? "").Trim().ToLowerInvariant())
                return Reply.Fail(203, "战斗签名错误");
            if (!friendly && me.Tickets <= 0) return Reply.Fail(202, "没有足够的挑战券");
            World.Signs.Remove((me.Id, enemy.Id));

            var mine = Team(World.ParseList(c["sprite_list"]), me);
            var theirs = Team(World.ParseList(c["enemy_sprite_list"]), enemy);
            if (!friendly)
            {
                me.Tickets--;
                if (result == "win")
                {
                    int myRank = World.Rank(me), theirRank = World.Rank(enemy);
                    if (myRank > 0 && theirRank > 0 && theirRank < myRank)
                    {
                        World.Data.Ranking[theirRank - 1] = me.Id;
                        World.Data.Ranking[myRank - 1] = enemy.Id;
                    }
                    foreach (var m in mine)
                    {
                        var owned = World.Owned(me, m.Id);
                        if (owned != null) owned.Num++;
                    }
                }
            }
            var entry = new FightEntry
            {
                Id = World.Data.Fights.Select(f => f.Id).DefaultIfEmpty(0).Max() + 1, UserId = me.Id, EnemyId = enemy.Id,
                Result = result, Friendly = friendly, Time = Server.Clock().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"),
                UserSprites = mine, EnemySprites = theirs,
                UserFight = c.Int("fight_value", mine.Sum(m => World.CreatureById(m.Id)?.Fight ?? 0)),
                EnemyFight = c.Int("enemy_fight_value", theirs.Sum(m => World.CreatureById(m.Id)?.Fight ?? 0)),
            };
            World.Data.Fights.Add(entry);
            return Reply.Ok(new { sort = World.Rank(me), ticket = me.Tickets }, "提交成功");
        }

        /// <summary>The posted team with the catalogue's names and the owner's levels; the saved team when none was posted.</summary>
        static List<TeamMember> Team(List<TeamMember> posted, Player owner)
        {
            if (posted.Count == 0) posted = owner.Team.Select(id => new TeamMember { Id = id }).ToList();
            return posted.Select(m => new TeamMember
            {
                Id = m.Id, Name = World.CreatureById(m.Id)?.Name ?? m.Name,
                Level = World.Owned(owner, m.Id)?.Level ?? (m.Level > 0 ? m.Level : 1),
            }).ToList();
        }
    }
}
