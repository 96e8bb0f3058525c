// Part of the stand-in for the game's server: the creature library, upgrades and the saved team
// (LibraryController, SpriteLibraryItem, OurCampController, InitalPlayerController).
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static class Library
    {
        public const int TopLevel = 10;

        /// <summary>A catalogue entry as the library reads it; an owned one adds spriteLevel, num, upgradeCount, can_atk.</summary>
        public static Dictionary<string, object> Model(Call c, Creature k, OwnedCreature o)
        {
            var m = new Dictionary<string, object>
            {
                ["id"] = k.Id, ["name"] = k.Name, ["faction_name"] = k.FactionName, ["description"] = k.Description,
                ["skill_1"] = k.Skill1, ["skill_2"] = k.Skill2, ["hp"] = k.Hp, ["atk"] = k.Atk, ["sp_atk"] = k.SpAtk,
                ["fight"] = k.Fight, ["star"] = k.Star,
                ["preview"] = c.Url(k.Preview), ["image"] = c.Url(k.Image), ["card_img"] = c.Url(k.CardImg),
            };
            if (o != null)
            {
                m["spriteLevel"] = o.Level; m["num"] = o.Num; m["upgradeCount"] = o.UpgradeCount; m["can_atk"] = o.CanAtk;
            }
            return m;
        }

        public static void Map(WebApplication app)
        {
            Api.Map(app, "POST", "/sprite/getsprite", true, c =>
            {
                var mine = c.Me.Sprites.Select(o => Model(c, World.CreatureById(o.SpriteId), o)).ToList();
                var others = World.Data.Creatures.Where(k => World.Owned(c.Me, k.Id) == null).Select(k => Model(c, k, null)).ToList();
                return Reply.Ok(new { mySprite = mine, notMySprite = others });
            });

            // Enough cards and below the top level: spend the cards, one level up, one gem, the next level needs more cards.
            Api.Map(app, "POST", "/sprite/sprite_upgrade", true, c =>
            {
                var o = World.Owned(c.Me, c.Int("sprite_id"));
                if (o == null) return Reply.Fail(404, "还没有这只精灵");
                if (o.Level >= TopLevel) return Reply.Fail(202, "已经是最高等级");
                if (o.Num < o.UpgradeCount) return Reply.Fail(201, "卡片不足,还差" + (o.UpgradeCount - o.Num) + "张");
                o.Num -= o.UpgradeCount;
                o.Level++;
                o.UpgradeCount += World.Data.UpgradeStep;
                c.Me.Masonry++;
                var k = World.CreatureById(o.SpriteId);
                return Reply.Ok(new { evolution_img = c.Url(k.Image), spriteLevel = o.Level, num = o.Num, upgradeCount = o.UpgradeCount, masonry = c.Me.Masonry });
            });

            Api.Map(app, "GET", "/sprite/team/my", true, c =>
                Reply.Ok(new { sprite_list = c.Me.Team, total_fight = World.TeamFight(c.Me) }));

            // sprite_list=[1,2,3]: three different creatures of the player that can fight; a first team enters the ranking last.
            Api.Map(app, "POST", "/sprite/team", true, c =>
            {
                var ids = World.ParseList(c["sprite_list"]).Select(m => m.Id).ToList();
                if (ids.Count != 3 || ids.Distinct().Count() != 3) return Reply.Fail(201, "阵营需要三只不同的精灵");
                if (ids.Any(id => World.Owned(c.Me, id)?.CanAtk != 1)) return Reply.Fail(202, "只能派出自己能出战的精灵");
                c.Me.Team = ids;
                if (World.Rank(c.Me) == 0) World.Data.Ranking.Add(c.Me.Id);
                return Reply.Ok(new { sprite_list = ids, total_fight = World.TeamFight(c.Me), sort = World.Rank(c.Me) }, "提交阵营成功");
            });
        }
    }
}
