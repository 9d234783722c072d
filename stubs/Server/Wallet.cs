// Stand-in of the game's server and web server (not their code): wallet record pages, bank cards,
// commission records, pay config, the shop's goods and banner, and pay orders (always left unpaid).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace StandIn
{
    public partial class StandInServer
    {
        static string Field(Dictionary<string, object> r, string key) => r.TryGetValue(key, out var v) ? v?.ToString() ?? "" : "";
        static long Num(Dictionary<string, object> r, string key) => long.TryParse(Field(r, key), out var n) ? n : 0;
        static string Unbase64(string s) => Encoding.UTF8.GetString(Convert.FromBase64String((s ?? "").Replace("wei1add2", "+")));
        string WebBase => "http://127.0.0.1:" + web.Port;

        /// <summary>A blank PNG of the given size (a header is all the engine stand-in reads).</summary>
        static byte[] Png(int w, int h)
        {
            var d = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(d, 0);
            d[18] = (byte)(w >> 8); d[19] = (byte)w; d[22] = (byte)(h >> 8); d[23] = (byte)h; d[24] = 8; d[25] = 6;
            return d;
        }

        /// <summary>One page (1-based) of the user's records, newest first as the store keeps them.</summary>
        object Page(List<Dictionary<string, object>> records, WebRequest r)
        {
            int size = Math.Max(1, r.Int("size", 30));
            return records.Where(x => Num(x, "userId") == r.Int("userId")).Skip((r.Int("page", 1) - 1) * size).Take(size).ToList();
        }

        /// <summary>The user's commission records of today (or of earlier days), counted and summed, with the asked slice as JSON arrays.</summary>
        LogonGetBrokerageResp Brokerage(int userId, int start, int count, bool today)
        {
            long now = DateTimeOffset.Now.ToUnixTimeSeconds(), midnight = new DateTimeOffset(DateTime.Today).ToUnixTimeSeconds();
            var mine = store.brokerage.Where(x => Num(x, "userId") == userId && (now - Num(x, "ago") >= midnight) == today).ToList();
            var slice = mine.Skip(start).Take(count).Select(x => new object[] { Num(x, "id"), Field(x, "name"), Num(x, "grade"), Num(x, "money"), now - Num(x, "ago") });
            return new LogonGetBrokerageResp { infoCount = mine.Count, amount = (int)mine.Sum(x => Num(x, "money")), info = Chars(JsonSerializer.Serialize(slice, jsonOptions), 4096) };
        }

        void WalletHandlers()
        {
            web.On("/api/record/recharge", r => Ok(Page(store.rechargeRecords, r)));
            web.On("/api/record/transfer", r => Ok(Page(store.transferRecords, r)));
            web.On("/api/record/cash", r => Ok(Page(store.cashRecords, r)));
            web.On("/api/config/recharge", r => Ok(store.rechargeConfig));
            web.On("/api/config/cash", r => Ok(store.cashConfig));
            web.On("/api/bankcard/list", r => Ok(store.bankCards.Where(x => Num(x, "userId") == r.Int("userId")).ToList()));
            web.On("/api/bankcard/code", r =>
            {
                string phone = r["phone"] ?? "";
                if (store.ByPhone(phone) == null) return Fail("该手机号未绑定账号");
                SendCode(phone, "bank card code");
                return Ok();
            });
            web.On("/api/bankcard/add", r =>
            {
                var u = store.User(r.Int("userId"));
                if (u == null || u.phone != r["phone"]) return Fail("用户不存在");
                if (!CodeIs(u.phone, r["code"])) return Fail("验证码错误");
                if (Unbase64(r["name"]) != u.trueName) return Fail("持卡人和账号真实名字不一致");
                if (store.bankCards.Any(x => Field(x, "account") == r["account"])) return Fail("该银行卡已绑定");
                store.bankCards.Add(new Dictionary<string, object>
                {
                    ["userId"] = u.id, ["bankName"] = Unbase64(r["bankName"]), ["bankCode"] = r["bankCode"], ["account"] = r["account"],
                    ["cardType"] = r["cardType"], ["bankBranch"] = Unbase64(r["bankBranch"]), ["cardNumber"] = r["cardNumber"],
                });
                return Json(0, "绑定成功");
            });
            game.On(104, 21, (s, h, b) =>
            {
                var req = new LogonGetCurrBrokerageReq();
                req.Read(b);
                s.Send(104, 21, Brokerage(s.UserId, req.startflag, req.endflag, true));
            });
            game.On(104, 22, (s, h, b) =>
            {
                var req = new LogonGetDaysBrokerageReq();
                req.Read(b);
                s.Send(104, 22, Brokerage(s.UserId, req.startflag, req.endflag, false));
            });

            web.On("/download/shop/goods.txt", r => JsonSerializer.Serialize(new { iconRoot = WebBase + "/download/shop/icons/", list = store.goods }, jsonOptions));
            web.On("/download/shop/shop.txt", r => JsonSerializer.Serialize(new { data = store.shopBanners }, jsonOptions));
            foreach (var g in store.goods) web.On("/download/shop/icons/" + Field(g, "goodsIcon"), r => Png(200, 200));
            foreach (var banner in store.shopBanners) web.On("/download/shop/" + banner, r => Png(750, 300));
            web.On("/api/pay/order", r =>
            {
                var u = store.User(r.Int("userId"));
                if (u == null) return JsonSerializer.Serialize(new { status = 0, msg = "用户不存在" }, jsonOptions);
                var o = new PayOrder { sn = "P" + (store.payOrders.Count + 1).ToString("D6"), action = r["action"], goods = r["goods"], userId = u.id, money = (long)(double.TryParse(r["money"], out var m) ? m * 100 : 0) };
                store.payOrders.Add(o);
                Log("order " + o.sn + " of user " + u.id + ", unpaid");
                if (o.action == "Order")
                    return JsonSerializer.Serialize(new { status = 1, msg = "", url = Uri.EscapeDataString(WebBase + "/pay/h5?order_sn=" + o.sn) }, jsonOptions);
                var array = new { appId = "stand-in", partnerId = "stand-in", nonceStr = o.sn, prepayId = "prepay-" + o.sn, timeStamp = DateTimeOffset.Now.ToUnixTimeSeconds().ToString(), packageValue = "Sign=WXPay", order_sn = o.sn, sign = Md5(o.sn) };
                return JsonSerializer.Serialize(new { status = 1, msg = "", array }, jsonOptions);
            });
        }
    }
}
