// Part of the stand-in for the game's server: the player's eggs, hatching and opening them
// (BoxListController, BoxDetail, OpenBoxController). Hatching runs on Server.Clock.
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static class Eggs
    {
        public static void Map(WebApplication app)
        {
            // The list is under "content", not "data": BoxListController reads content.treasureBox.
            Api.Map(app, "POST", "/treasure-box/get", true, c =>
            {
                var list = c.Me.Eggs.Select(e =>
                {
                    var kind = World.Data.EggKinds.First(k => k.Id == e.Kind);
                    int remaining, status = World.EggStatus(e, out remaining);
                    return new
                    {
                        id = e.Id, treasure_box_id = kind.Id, box_image_url = c.Url(kind.Image), box_name = kind.Name,
                        video_type = kind.VideoType, unlock_need_time = kind.UnlockNeedTime, status, remainingTime = remaining,
                    };
                }).ToList();
                return new { code = 200, msg = "ok", content = new { treasureBox = list } };
            });

            Api.Map(app, "POST", "/treasure-box/unlock", true, c =>
            {
                var egg = c.Me.Eggs.FirstOrDefault(e => e.Id == c.Int("user_box_id"));
                if (egg == null) return Reply.Fail(404, "没有这个源码蛋");
                if (egg.Status != 1) return Reply.Fail(201, "这个源码蛋已经在孵化了");
                egg.Status = 2;
                egg.HatchStarted = World.Now;
                return Reply.Ok(new { remainingTime = World.Data.EggKinds.First(k => k.Id == egg.Kind).UnlockNeedTime }, "开始孵化");
            });

            // A hatched egg goes; its gold, balls and a card of its creature come.
            Api.Map(app, "POST", "/treasure-box/open", true, c =>
            {
                var egg = c.Me.Eggs.FirstOrDefault(e => e.Id == c.Int("user_box_id"));
                if (egg == null) return Reply.Fail(404, "没有这个源码蛋");
                int remaining;
                if (World.EggStatus(egg, out remaining) != 3) return Reply.Fail(201, "源码蛋还没有孵化成功");
                var kind = World.Data.EggKinds.First(k => k.Id == egg.Kind);
                var k = World.CreatureById(kind.SpriteId);
                c.Me.Eggs.Remove(egg);
                c.Me.Gold += kind.Money;
                c.Me.TreasureNum += kind.SpriteBallCount;
                World.GiveCreature(c.Me, k.Id);
                return Reply.Ok(new { money = kind.Money, spriteBallCount = kind.SpriteBallCount, spriteIcon = c.Url(k.Preview), spriteName = k.Name });
            });
        }
    }
}
