/*
 * Wraps Umeng.GA analytics calls in static methods, each of which also writes a debug log line.
 * The string constants give the event names: item names for purchases, one level name for the
 * catch flow, account types and bonus names. The shop code calls Buy when a purchase succeeds.
 * StartCatchSprite, SuccessCatchSprite and FailureCatchSprite all use the same level name, so
 * start and end events pair up under it.
 */
using UnityEngine;

public class UmengClient : MonoBehaviour
{
    private static UmengClient instance = null;

    public UmengClient() { }

    /// <summary>
    /// 购买物品的字符串
    /// </summary>
    public static string BuyItem_Ball = "BuyItem_Ball";
    public static string BuyItem_Box = "BuyItem_Box";

    /// <summary>
    /// 关卡名字
    /// </summary>
    public static string Level_CatchSprite = "Level_CatchSprite";

    /// <summary>
    /// 绑定账户类型
    /// </summary>
    public static string Login_QQ = "Login_QQ";
    public static string Login_Wechat = "Login_Wechat";
    public static string Login_Free = "Login_Free";

    /// <summary>
    /// 获得
    /// </summary>
    public static string Bonus_Ruby = "Bonus_Ruby";
    public static string Bonus_Ball = "Bonus_Ball";
    public static string Bonus_Sprite = "Bonus_Sprite";
    public static string Bonus_Ticket = "Bonus_Ticket";

    /// <summary>
    /// 获取对象
    /// </summary>
    public static UmengClient GetInstance()
    {
        if (UmengClient.instance == null)
        {
            UmengClient.instance = new UmengClient();
            Debug.Log("############Instace");
        }
        return UmengClient.instance;
    }

    /// <summary>
    /// 购买物品
    /// </summary>
    public static void Buy(string item, int amount, double price) {
        // Amount and price are passed through unchanged; the shop sends the count bought and the
        // gold price.
        Umeng.GA.Buy(item, amount, price);
        Debug.Log("############Buy");
    }

    /// <summary>
    /// 消费
    /// </summary>
    public static void Use(string item, int amount) {
        // The price is always reported as 0.
        Umeng.GA.Use(item, amount, 0);
        Debug.Log("############Use");
    }

    /// <summary>
    /// 开始捕捉精灵
    /// </summary>
    public static void StartCatchSprite() {
        // Shares Level_CatchSprite with the finish and fail events, so they report on the same
        // level.
        Umeng.GA.StartLevel(Level_CatchSprite);
        Debug.Log("############StartCatchSprite");
    }

    /// <summary>
    /// 成功捕捉精灵
    /// </summary>
    public static void SuccessCatchSprite() {
        Umeng.GA.FinishLevel(Level_CatchSprite);
        Debug.Log("############SuccessCatchSprite");
    }

    /// <summary>
    /// 失败捕捉精灵
    /// </summary>
    public static void FailureCatchSprite() {
        Umeng.GA.FailLevel(Level_CatchSprite);
        Debug.Log("############FailureCatchSprite");
    }

    /// <summary>
    /// 登陆
    /// </summary>
    public static void Login(string userid, string type) {
        // An empty type uses the overload without a provider; a null type throws at type.Length.
        if (type.Length == 0)
        {
            Umeng.GA.ProfileSignIn(userid);
        }
        else {
            Umeng.GA.ProfileSignIn(userid, type);
        }
        Debug.Log("############Login  " + userid);
    }

    /// <summary>
    /// Records one item under the fixed Bonus_Sprite name; the overload below records the named
    /// sprite instead.
    /// </summary>
    public static void BonusSprite() {
        Umeng.GA.Bonus(Bonus_Sprite, 1, 0, Umeng.GA.BonusSource.Source2);
        Debug.Log("############BonusSprite");
    }

    /// <summary>
    /// 获得精灵球
    /// </summary>
    public static void BonusBall(int amount) {
        Umeng.GA.Bonus(Bonus_Ball, amount, 0, Umeng.GA.BonusSource.Source2);
        Debug.Log("############BonusBall");
    }

    /// <summary>
    /// 获取精灵
    /// </summary>
    public static void BonusSprite(string sprite)
    {
        Umeng.GA.Bonus(sprite, 1, 0, Umeng.GA.BonusSource.Source2);
        Debug.Log("############BonusSprite");
    }

    /// <summary>
    /// 获得金币
    /// </summary>
    public static void BonusCoin(double coin) {
        // Uses the amount overload, so the coin value itself is recorded rather than an item.
        Umeng.GA.Bonus(coin, Umeng.GA.BonusSource.Source2);
        Debug.Log("############BonusCoin");
    }

    /// <summary>
    /// 获得蓝钻
    /// </summary>
    public static void BonusRuby(double ruby) {
        // Records one Bonus_Ruby item under Source3.
        Umeng.GA.Bonus(Bonus_Ruby, 1, 0, Umeng.GA.BonusSource.Source3);
        Debug.Log("############BonusRuby");
    }

    public static void BonusTicket()
    {
        // Always records three tickets under Source4.
        Umeng.GA.Bonus(Bonus_Ticket, 3, 0, Umeng.GA.BonusSource.Source4);
        Debug.Log("############BounsTicket");
    }

}
