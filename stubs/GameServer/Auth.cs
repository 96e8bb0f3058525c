// Part of the stand-in for the game's server: sign-in (phone, QQ, WeChat), the version check and the
// session endpoint (LoginScript, MainScript, Global.getSession).
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static class Auth
    {
        public static object UserInfo(Call c, Player p) => new
        {
            id = p.Id, avatar = c.Url(p.Avatar), nickname = p.Nickname,
            gold = p.Gold, treasure_num = p.TreasureNum, masonry = p.Masonry,
        };

        public static void Map(WebApplication app)
        {
            // username (the phone number) and password: a session and data.userInfo, else data.content.
            Api.Map(app, "POST", "/login", false, c =>
            {
                string user = c["username"], password = c["password"];
                var p = World.Data.Players.FirstOrDefault(x => !string.IsNullOrEmpty(user) && x.Username == user && x.Password == password);
                if (p == null) return Reply.Fail(201, "账号或密码错误");
                c.StartSession(p.Id);
                return Reply.Ok(new { userInfo = UserInfo(c, p) }, "登录成功");
            });

            // The social logins answer msg "ok" for a known account, another msg and a text as data otherwise.
            Api.Map(app, "POST", "/login/qq", false, c => Social(c, World.Data.Players.FirstOrDefault(
                x => !string.IsNullOrEmpty(x.QqOpenId) && x.QqOpenId == c["open_id"]), "QQ"));
            Api.Map(app, "POST", "/login/weixin", false, c => Social(c, World.Data.Players.FirstOrDefault(
                x => !string.IsNullOrEmpty(x.WechatUnionId) && x.WechatUnionId == c["union_id"]), "微信"));

            // local_version against the current and the oldest supported version of the world.
            Api.Map(app, "GET", "/check-version", false, c =>
            {
                Version local;
                if (!Version.TryParse(c["local_version"] ?? "", out local)) return Reply.Fail(400, "版本号无效");
                var v = World.Data.Versions;
                return Reply.Ok(new
                {
                    is_last = local >= Version.Parse(v.Current),
                    must_update = local < Version.Parse(v.OldestSupported),
                    current_version = v.Current,
                });
            });

            // get_session_url: keeps the session the cookie names (and its player), else opens a new one.
            Api.Map(app, "POST", "/", false, c =>
            {
                if (c.Sid != null && World.Sessions.ContainsKey(c.Sid)) c.SetCookie();
                else c.StartSession(null);
                return Reply.Ok(new { signed_in = c.Me != null });
            });
        }

        static object Social(Call c, Player p, string platform)
        {
            if (p == null) return new { code = 201, msg = "not registered", data = "该" + platform + "账号还未绑定" };
            c.StartSession(p.Id);
            return Reply.Ok(new { userInfo = UserInfo(c, p) });
        }
    }
}
