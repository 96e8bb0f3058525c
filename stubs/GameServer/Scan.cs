// Part of the stand-in for the game's server: the creature met in the scan and the catch (picker).
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static class Scan
    {
        public static void Map(WebApplication app)
        {
            // A random creature of the catalogue; isCatch "1" when a draw falls under its catch rate. The
            // decision is kept for the catch that follows.
            Api.Map(app, "POST", "/sprite/showsprite", true, c =>
            {
                var all = World.Data.Creatures;
                var k = all[Server.Random.Next(all.Count)];
                bool success = Server.Random.NextDouble() < k.CatchRate;
                World.Encounters[c.Me.Id] = (k.Id, success);
                return Reply.Ok(new
                {
                    isCatch = success ? "1" : "0", treasure_num = c.Me.TreasureNum, name = k.Name, sprite_id = k.Id,
                    reward_img = c.Url(k.CardImg), spriteUrl = c.Url(k.Image),
                });
            });

            // One ball; on a success the creature met (or a card of it, when owned) joins the library.
            Api.Map(app, "POST", "/sprite/catchsprite", true, c =>
            {
                (int SpriteId, bool Success) met;
                if (!World.Encounters.TryGetValue(c.Me.Id, out met)) return Reply.Fail(202, "没有遇到精灵");
                if (c.Me.TreasureNum <= 0) return Reply.Fail(201, "精灵球数量为0,无法进行捕捉");
                World.Encounters.Remove(c.Me.Id);
                c.Me.TreasureNum--;
                if (met.Success) World.GiveCreature(c.Me, met.SpriteId);
                return Reply.Ok(new { isCatch = met.Success ? "1" : "0", sprite_id = met.SpriteId, treasure_num = c.Me.TreasureNum },
                    met.Success ? "捕捉成功" : "捕捉失败");
            });
        }
    }
}
