// Part of the stand-in for the game's server: the plumbing every endpoint shares. A request's query
// and its url-encoded body (read whatever the content type, as the client's WWW posts raw bytes) become
// one form; its "sid" cookie names the session; the reply is JSON with HTTP 200 and the game's own
// code inside (200 ok, 210 no session, other codes refused), as the client reads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    /// <summary>One request as a handler sees it.</summary>
    public sealed class Call
    {
        public HttpContext Http;
        public Dictionary<string, string> Form;
        public string Sid;
        /// <summary>The session's player, null without one.</summary>
        public Player Me;

        public string this[string key] => Form.TryGetValue(key, out var v) ? v : null;
        public int Int(string key, int fallback = 0) => int.TryParse(this[key]?.Trim(), out var n) ? n : fallback;
        public string Route(string key) => Http.Request.RouteValues.TryGetValue(key, out var v) ? v?.ToString() : null;

        /// <summary>An image path of the world as an absolute address on this stand-in.</summary>
        public string Url(string path) => path == null ? null : Http.Request.Scheme + "://" + Http.Request.Host + path;

        /// <summary>Opens a session for the player (or for nobody yet) and sets its cookie.</summary>
        public void StartSession(int? playerId)
        {
            Sid = World.NewToken();
            World.Sessions[Sid] = playerId;
            SetCookie();
        }

        public void SetCookie() => Http.Response.Headers["Set-Cookie"] = "sid=" + Sid + "; Path=/";
    }

    public static class Reply
    {
        public static object Ok(object data, string msg = "ok") => new { code = 200, msg, data };
        /// <summary>A refusal: the text both as msg and as data.content, where the screens look for it.</summary>
        public static object Fail(int code, string text) => new { code, msg = text, data = new { content = text } };
        public static object NoSession() => Fail(210, "登录已失效,请重新登录");
    }

    public static class Api
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>Maps one endpoint; with signedIn a request without a player's session gets 210.</summary>
        public static void Map(WebApplication app, string verb, string pattern, bool signedIn, Func<Call, object> handle)
        {
            app.MapMethods(pattern, new[] { verb }, async (HttpContext http) =>
            {
                var form = new Dictionary<string, string>();
                foreach (var q in http.Request.Query) form[q.Key] = q.Value.ToString();
                using (var reader = new StreamReader(http.Request.Body, Encoding.UTF8))
                    ParseForm(await reader.ReadToEndAsync(), form);
                object reply;
                lock (World.Gate)
                {
                    var call = new Call { Http = http, Form = form, Sid = http.Request.Cookies["sid"] };
                    call.Me = World.SessionPlayer(call.Sid);
                    reply = signedIn && call.Me == null ? Reply.NoSession() : handle(call);
                }
                return Results.Json(reply, Json);
            });
        }

        /// <summary>"a=1&b=%E7%81%AB" into the form; the client joins values unescaped, so a value runs to the next '&'.</summary>
        public static void ParseForm(string body, Dictionary<string, string> form)
        {
            foreach (string part in body.Split('&'))
            {
                int eq = part.IndexOf('=');
                if (eq <= 0) continue;
                form[Decode(part.Substring(0, eq))] = Decode(part.Substring(eq + 1));
            }
        }

        static string Decode(string s)
        {
            try { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
            catch (UriFormatException) { return s; }
        }
    }
}
