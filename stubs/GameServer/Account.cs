// Part of the stand-in for the game's server: registering by phone, the forgotten-password steps
// (RegisterController, ForgetPassword_*) and the top bar's balances (UpdateTopInfo). The codes it
// "sends" by SMS or e-mail are printed, as the phone or mailbox would show them.
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static class Account
    {
        public static void Map(WebApplication app)
        {
            Api.Map(app, "GET", "/api/user/register/phone/code", false, c =>
            {
                string phone = c["phonenumber"]?.Trim();
                if (string.IsNullOrEmpty(phone) || !phone.All(char.IsDigit)) return Reply.Fail(400, "请输入正确的手机号");
                if (World.FindAccount(phone) != null) return Reply.Fail(2050, "该手机号已注册");
                World.SendCode("register:" + phone, "SMS to " + phone);
                return Reply.Ok(null, "验证码已发送");
            });

            Api.Map(app, "POST", "/api/user/register/phone", false, c =>
            {
                string phone = c["username"]?.Trim(), password = c["password"], code = c["code"]?.Trim();
                if (string.IsNullOrEmpty(phone) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(code))
                    return Reply.Fail(400, "请填写手机号、密码和验证码");
                if (World.FindAccount(phone) != null) return Reply.Fail(2050, "该手机号已注册");
                string sent;
                if (!World.Codes.TryGetValue("register:" + phone, out sent) || sent != code) return Reply.Fail(2040, "验证码错误");
                World.Codes.Remove("register:" + phone);
                var t = World.Data.NewPlayer;
                var p = new Player
                {
                    Id = World.Data.Players.Max(x => x.Id) + 1, Username = phone, Telephone = phone, Password = password,
                    Nickname = "玩家" + phone.Substring(System.Math.Max(0, phone.Length - 4)), Avatar = t.Avatar,
                    Gold = t.Gold, TreasureNum = t.TreasureNum, Masonry = t.Masonry, Tickets = t.Tickets,
                };
                World.Data.Players.Add(p);
                return Reply.Ok(new { id = p.Id }, "注册成功,快去登录吧");
            });

            // data.userInfo holds the account's telephone and email, null where it has none.
            Api.Map(app, "GET", "/api/user/change/password/info/{account}", false, c =>
            {
                var p = World.FindAccount(c.Route("account"));
                if (p == null) return Reply.Fail(404, "账号不存在");
                return Reply.Ok(new { userInfo = new { account = p.Username, telephone = p.Telephone, email = p.Email } });
            });

            // A reset code sent to the account's phone or e-mail.
            foreach (var (kind, via, medium, bound) in new[] { ("phone", "SMS to ", "手机", "手机号"), ("email", "E-mail to ", "邮箱", "邮箱") })
                Api.Map(app, "GET", "/api/user/find/password/" + kind + "/code/{account}", false, c =>
                {
                    var p = World.FindAccount(c.Route("account"));
                    if (p == null) return Reply.Fail(404, "账号不存在");
                    string contact = kind == "phone" ? p.Telephone : p.Email;
                    if (string.IsNullOrEmpty(contact)) return Reply.Fail(400, "该账号没有绑定" + bound);
                    World.SendCode("reset:" + p.Id, via + contact);
                    return Reply.Ok(null, "验证码已发送到您的" + medium);
                });

            Api.Map(app, "GET", "/api/user/find/password/check/code", false, c =>
            {
                var p = World.FindAccount(c["account"]);
                if (p == null) return Reply.Fail(404, "账号不存在");
                return RightCode(p, c["code"]) ? Reply.Ok(null, "验证成功") : Reply.Fail(400, "验证码错误");
            });

            // PUT with a form body (code, account, password) from UnityWebRequest.
            Api.Map(app, "PUT", "/api/user/setting/new/password", false, c =>
            {
                var p = World.FindAccount(c["account"]);
                if (p == null) return Reply.Fail(404, "账号不存在");
                if (!RightCode(p, c["code"])) return Reply.Fail(400, "验证码错误或已失效");
                string password = c["password"] ?? "";
                if (password.Length < 6 || password.Length > 20) return Reply.Fail(400, "密码长度应为6-20位");
                p.Password = password;
                World.Codes.Remove("reset:" + p.Id);
                return Reply.Ok(null, "密码重置成功,请使用新密码登录");
            });

            Api.Map(app, "POST", "/user/get_gold_and_ballCount", true, c =>
                Reply.Ok(new { gold = c.Me.Gold, treasure_num = c.Me.TreasureNum, masonry = c.Me.Masonry }));
        }

        static bool RightCode(Player p, string code)
        {
            string sent;
            return !string.IsNullOrEmpty(code) && World.Codes.TryGetValue("reset:" + p.Id, out sent) && sent == code.Trim();
        }
    }
}
