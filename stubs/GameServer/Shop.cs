// Part of the stand-in for the game's server: the shop's offers and buying them (ShopController and the
// three buy dialogs). Offer types: 1 creature card (gold), 2 ball bundle (gold), 3 egg box (gems).
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static class Shop
    {
        public static void Map(WebApplication app)
        {
            Api.Map(app, "POST", "/store/ar_store", true, c =>
            {
                var shop = World.Data.Shop;
                var sprites = shop.Sprites.Select(o =>
                {
                    var k = World.CreatureById(o.SpriteId);
                    var owned = World.Owned(c.Me, k.Id);
                    return new
                    {
                        id = o.Id, type = 1, sprite_id = k.Id, preview = c.Url(k.Preview), name = k.Name, need_gold = o.NeedGold,
                        need_sprite_num = owned?.UpgradeCount ?? 5, own_sprite_num = owned?.Num ?? 0,
                    };
                });
                var balls = shop.Balls.Select(o => new
                {
                    id = o.Id, type = 2, img_url = c.Url(o.Image), name = o.Name, gold = o.Gold, num = o.Num, description = o.Description,
                });
                var boxes = shop.Boxes.Select(o =>
                {
                    var egg = World.Data.EggKinds.First(e => e.Id == o.EggKind);
                    return new
                    {
                        id = o.Id, type = 3, box_image_url = c.Url(egg.Image), name = egg.Name, able_gold = egg.Money,
                        sprite_ball_num = egg.SpriteBallCount, description = o.Description, need_masonry = o.NeedMasonry,
                    };
                });
                return Reply.Ok(new { sprite = sprites.ToList(), spriteBall = balls.ToList(), treasureBox = boxes.ToList() });
            });

            // id, number, type: the price from gold (cards, balls) or gems (boxes); 201 with data.content when short.
            Api.Map(app, "POST", "/store/buy_commodity", true, c =>
            {
                var me = c.Me;
                int id = c.Int("id");
                switch (c["type"]?.Trim())
                {
                    case "1":
                        var card = World.Data.Shop.Sprites.FirstOrDefault(o => o.Id == id);
                        if (card == null) return Reply.Fail(404, "没有这件商品");
                        if (me.Gold < card.NeedGold) return Reply.Fail(201, "金币不足,还差" + (card.NeedGold - me.Gold) + "金币");
                        me.Gold -= card.NeedGold;
                        World.GiveCreature(me, card.SpriteId, asCard: true);
                        break;
                    case "2":
                        var bundle = World.Data.Shop.Balls.FirstOrDefault(o => o.Id == id);
                        if (bundle == null) return Reply.Fail(404, "没有这件商品");
                        if (me.Gold < bundle.Gold) return Reply.Fail(201, "金币不足,还差" + (bundle.Gold - me.Gold) + "金币");
                        me.Gold -= bundle.Gold;
                        me.TreasureNum += bundle.Num;
                        break;
                    case "3":
                        var box = World.Data.Shop.Boxes.FirstOrDefault(o => o.Id == id);
                        if (box == null) return Reply.Fail(404, "没有这件商品");
                        if (me.Masonry < box.NeedMasonry) return Reply.Fail(201, "宝石不足,还差" + (box.NeedMasonry - me.Masonry) + "颗宝石");
                        me.Masonry -= box.NeedMasonry;
                        int eggId = World.Data.Players.SelectMany(p => p.Eggs).Select(e => e.Id).DefaultIfEmpty(0).Max() + 1;
                        me.Eggs.Add(new Egg { Id = eggId, Kind = box.EggKind, Status = 1 });
                        break;
                    default:
                        return Reply.Fail(400, "商品类型无效");
                }
                return Reply.Ok(new { gold = me.Gold, treasure_num = me.TreasureNum, masonry = me.Masonry }, "购买成功");
            });
        }
    }
}
