// Part of the stand-in for the game's server: the bag (balls and gears), gear synthesis and the badges
// (BagController, BadgeController).
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static class Bag
    {
        public static void Map(WebApplication app)
        {
            // data[0] the balls, then one entry a gear kind the player holds.
            Api.Map(app, "GET", "/user/package", true, c =>
            {
                var items = new List<object>
                {
                    new { name = "源码球", number = c.Me.TreasureNum, img_url = c.Url(World.Data.BallImage), treasure_card_id = 0 },
                };
                foreach (var g in World.Data.Gears)
                {
                    int held;
                    if (c.Me.Gears.TryGetValue(g.Id, out held) && held > 0)
                        items.Add(new { name = g.Name, num = held, pic_url = c.Url(g.Pic), need_collect = g.NeedCollect, treasure_tool_id = g.Id });
                }
                return Reply.Ok(items);
            });

            // need_collect gears of the kind become a card of its creature.
            Api.Map(app, "POST", "/treasure-tool/synthesize", true, c =>
            {
                var g = World.Data.Gears.FirstOrDefault(x => x.Id == c.Int("treasure_tool_id"));
                if (g == null) return Reply.Fail(404, "没有这种齿轮");
                int held;
                c.Me.Gears.TryGetValue(g.Id, out held);
                if (held < g.NeedCollect) return Reply.Fail(201, "还差" + (g.NeedCollect - held) + "个" + g.Name + "才能合成");
                c.Me.Gears[g.Id] = held - g.NeedCollect;
                World.GiveCreature(c.Me, g.SpriteId);
                var k = World.CreatureById(g.SpriteId);
                return Reply.Ok(new { reward_img = c.Url(k.CardImg), name = k.Name, sprite_id = k.Id }, "合成成功");
            });

            Api.Map(app, "GET", "/user/badge", true, c => Reply.Ok(new
            {
                badge_list = World.Data.Badges.Where(b => c.Me.Badges.Contains(b.Id))
                    .Select(b => new { id = b.Id, name = b.Name, image = c.Url(b.Image), description = b.Description }).ToList(),
            }));
        }
    }
}
