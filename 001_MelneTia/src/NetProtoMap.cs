/*
 * Keeps an in-memory catalogue of network protocol entries, keyed by a main id and a sub id, for
 * debug descriptions and log output. The private constructor fills the catalogue through InitData,
 * and GetInstance hands out the single shared object. GetProtoDesc and PrintProtocol both do the
 * same two-level lookup in protoDataDic and treat main id 503 as absent. AddLdGame feeds a second
 * table keyed by game id, which InitData leaves empty.
 */
using R_Tools;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lazy singleton. Callers reach it through GetInstance because the constructor is private.
/// </summary>
public class NetProtoMap
{
    /// <summary>
    /// Stays null until the first GetInstance call. If InitData throws during construction, it is
    /// never assigned, so the next call tries again.
    /// </summary>
    private static NetProtoMap instance = null;

    /// <summary>
    /// Outer key is gameId and inner key is sub_id. Only AddLdGame writes here, and InitData does
    /// not call it, so this table is empty unless other code adds to it.
    /// </summary>
    public Dictionary<int, Dictionary<int, ProtoData>> mainLoaderGameMsg = new Dictionary<int, Dictionary<int, ProtoData>>();
    /// <summary>
    /// Outer key is the main protocol id and inner key is sub_id. For example, entry (106, 19) sits
    /// at protoDataDic[106][19]. InitData fills it through AddDic.
    /// </summary>
    public Dictionary<int, Dictionary<int, ProtoData>> protoDataDic = new Dictionary<int, Dictionary<int, ProtoData>>();
    /// <summary>
    /// Populating inside the constructor means the table is complete before GetInstance returns the
    /// object.
    /// </summary>
    private NetProtoMap()
    {
        InitData();
    }
    void Awake()
    {
        ProtoData pd = new ProtoData
        {
            id = 1,
            sub_id = 123,
            request = "StructRequest",
            response = "StructRequest",
            desc = "登录协议",
        };
    }
    /// <summary>
    /// The first call builds and populates the instance. Later calls return that same object. There
    /// is no locking around the null check.
    /// </summary>
    public static NetProtoMap GetInstance()
    {
        if (instance == null)
        {
            instance = new NetProtoMap();
        }
        return instance;
    }

    /// <summary>
    /// Returns quoted key/value pairs for the entry, or an empty string when none is found. The
    /// text starts with a closing quote and a comma, so it reads as the continuation of a quoted
    /// value already open in the text it is appended to. Example: for (106, 19) the result is `",
    /// "request":"GroupKick", "response":"GroupDeleteResult", "desc":"…"` and it ends with a quote.
    /// The field values are inserted as they are, without escaping.
    /// </summary>
    public string GetProtoDesc(int id, int subid)
    {
        ProtoData pd = null;
        // Main id 503 skips the lookup, so pd stays null and the method returns empty. InitData
        // registers no 503 entries either.
        if (id != 503)
        {
            // Both keys are checked before indexing, because the Dictionary indexer throws
            // KeyNotFoundException when a key is missing.
            if (protoDataDic.ContainsKey(id) && protoDataDic[id].ContainsKey(subid))
            {
                pd = protoDataDic[id][subid];
            }
        }
        if (pd != null)
        {
            return "\", \"request\":\"" + pd.request + "\", \"response\":\"" + pd.response + "\", \"desc\":\"" + pd.desc + "\"";
        }

        // Reached for an unknown pair and for every 503 id.
        return string.Empty;
    }

    /// <summary>
    /// Uses the same lookup rules as GetProtoDesc, including the 503 exclusion. Found entries
    /// format themselves through ProtoData.Print. Misses produce an error log instead of an
    /// exception.
    /// </summary>
    public void PrintProtocol(int id, int subid)
    {
        ProtoData pd = null;
        if (id != 503)
        {
            if (protoDataDic.ContainsKey(id) && protoDataDic[id].ContainsKey(subid))
            {
                pd = protoDataDic[id][subid];
            }
        }
        if (pd != null)
        {
            pd.Print();
        }
        else
        {
            // The message carries both ids so that an unregistered pair can be traced in the log.
            Debuger.LogError("Can't Finde Proto id:" + id + ",sub_id:" + subid);
        }
    }
    /// <summary>
    /// Plain factory that copies the six arguments into a new ProtoData without checking them.
    /// InitData passes string.Empty where no request or response type name is known.
    /// </summary>
    public ProtoData GetPtData(int _gameId, int _id, int _sub_id, string _request, string _response, string _desc)
    {
        return new ProtoData
        {
            gameId = _gameId,
            id = _id,
            sub_id = _sub_id,
            request = _request,
            response = _response,
            desc = _desc,
        };
    }
    /// <summary>
    /// Creates the inner dictionary the first time a main id is seen. Dictionary.Add throws
    /// ArgumentException when the same (id, sub_id) is registered twice, so every pair passed in
    /// must be unique.
    /// </summary>
    public void AddDic(ProtoData data)
    {
        if (!protoDataDic.ContainsKey(data.id))
        {
            protoDataDic.Add(data.id, new Dictionary<int, ProtoData>());
        }
        // The second Add for a given pair is where a duplicate would throw.
        protoDataDic[data.id].Add(data.sub_id, data);
    }
    /// <summary>
    /// Groups entries by gameId and sub_id only, leaving id out of the key. Two entries with the
    /// same gameId and sub_id but different ids therefore collide, and the second Add throws.
    /// </summary>
    public void AddLdGame(ProtoData data)
    {
        if (!mainLoaderGameMsg.ContainsKey(data.gameId))
        {
            mainLoaderGameMsg.Add(data.gameId, new Dictionary<int, ProtoData>());
        }
        mainLoaderGameMsg[data.gameId].Add(data.sub_id, data);
    }
    /// <summary>
    /// Registers the fixed catalogue, every entry with gameId 0. The first group covers ids 1 and
    /// 100 to 110, and the second covers 500 to 508. Only a few entries name request or response
    /// types. Calling this again on an instance that is already filled throws on the first repeated
    /// pair, (1, 0), because AddDic uses Add.
    /// </summary>
    public void InitData()
    {
        // Sub id 0 under an id sits alongside the numbered sub ids as its own entry. Lookups need
        // an exact match on it like any other pair.
        AddDic(GetPtData(0, 1, 0, string.Empty, string.Empty, "本地返回链接不上服务器"));
        AddDic(GetPtData(0, 1, 1, string.Empty, string.Empty, "网络测试"));
        AddDic(GetPtData(0, 1, 3, string.Empty, string.Empty, "连接成功"));
        AddDic(GetPtData(0, 1, 102, string.Empty, string.Empty, "异常掉线"));
        AddDic(GetPtData(0, 1, 103, string.Empty, string.Empty, "正常断线"));
        AddDic(GetPtData(0, 100, 0, string.Empty, string.Empty, "注册协议"));
        AddDic(GetPtData(0, 101, 0, string.Empty, string.Empty, "登录协议"));
        AddDic(GetPtData(0, 101, 1, string.Empty, string.Empty, "通过账号(用户名)登录"));
        AddDic(GetPtData(0, 102, 0, string.Empty, string.Empty, "桌子相关"));
        AddDic(GetPtData(0, 102, 1, string.Empty, string.Empty, "购买桌子"));
        AddDic(GetPtData(0, 102, 2, "LogonRequestEnterDesk", string.Empty, "进入桌子"));
        AddDic(GetPtData(0, 103, 1, string.Empty, string.Empty, "玩家被顶号（挤掉）"));
        AddDic(GetPtData(0, 103, 2, string.Empty, string.Empty, "公告"));
        AddDic(GetPtData(0, 103, 3, string.Empty, string.Empty, "喇叭"));
        AddDic(GetPtData(0, 103, 4, string.Empty, string.Empty, "玩家已登录"));
        AddDic(GetPtData(0, 103, 5, string.Empty, string.Empty, "资源变化"));
        AddDic(GetPtData(0, 103, 6, string.Empty, string.Empty, "破产补助信息（登录成功之后额外推送）"));
        AddDic(GetPtData(0, 103, 7, string.Empty, string.Empty, "通知开房列表信息变化"));
        AddDic(GetPtData(0, 103, 8, string.Empty, string.Empty, "好友通知"));
        AddDic(GetPtData(0, 103, 9, string.Empty, string.Empty, "添加好友成功"));
        AddDic(GetPtData(0, 103, 10, string.Empty, string.Empty, "删除好友成功"));
        AddDic(GetPtData(0, 103, 11, string.Empty, string.Empty, "删除好友通知"));
        AddDic(GetPtData(0, 103, 12, string.Empty, string.Empty, "通知好友登录或者登出"));
        AddDic(GetPtData(0, 103, 13, string.Empty, string.Empty, "通知好友小红点"));
        AddDic(GetPtData(0, 103, 14, string.Empty, string.Empty, "关服更新通知"));
        AddDic(GetPtData(0, 103, 17, string.Empty, string.Empty, "多雷奖励公告"));
        AddDic(GetPtData(0, 103, 18, string.Empty, string.Empty, "红包中奖奖励公告"));
        AddDic(GetPtData(0, 103, 19, string.Empty, string.Empty, "配置更新通知"));
        AddDic(GetPtData(0, 104, 1, string.Empty, string.Empty, "请求发送喇叭"));
        AddDic(GetPtData(0, 104, 2, string.Empty, string.Empty, "请求转赠"));
        AddDic(GetPtData(0, 104, 3, string.Empty, string.Empty, "请求战绩"));
        AddDic(GetPtData(0, 104, 4, string.Empty, string.Empty, "请求房主替他人开房信息"));
        AddDic(GetPtData(0, 104, 5, string.Empty, string.Empty, "刷新个人信息"));
        AddDic(GetPtData(0, 104, 6, string.Empty, string.Empty, "邮件列表信息"));
        AddDic(GetPtData(0, 104, 7, string.Empty, string.Empty, "邮件内容信息"));
        AddDic(GetPtData(0, 104, 8, string.Empty, string.Empty, "删除邮件"));
        AddDic(GetPtData(0, 104, 9, string.Empty, string.Empty, "请求破产补助"));
        AddDic(GetPtData(0, 104, 10, string.Empty, string.Empty, "机器人取钱"));
        AddDic(GetPtData(0, 104, 11, string.Empty, string.Empty, "请求战绩列表(大结算)"));
        AddDic(GetPtData(0, 104, 12, string.Empty, string.Empty, "请求战绩信息(大结算)"));
        AddDic(GetPtData(0, 104, 13, string.Empty, string.Empty, "请求单局游戏战绩列表"));
        AddDic(GetPtData(0, 104, 14, string.Empty, string.Empty, "请求单局游戏信息"));
        AddDic(GetPtData(0, 104, 15, string.Empty, string.Empty, "查询玩家信息"));
        AddDic(GetPtData(0, 104, 16, "LogonRequestDissmissDesk", string.Empty, "请求解散房间"));
        AddDic(GetPtData(0, 104, 18, string.Empty, string.Empty, "修改登录密码"));
        AddDic(GetPtData(0, 104, 19, string.Empty, string.Empty, "修改支付密码"));
        AddDic(GetPtData(0, 104, 20, string.Empty, string.Empty, "验证密码"));
        AddDic(GetPtData(0, 104, 21, string.Empty, string.Empty, "拉取实时返佣记录"));
        AddDic(GetPtData(0, 104, 22, string.Empty, string.Empty, "拉取隔天返佣记录"));
        AddDic(GetPtData(0, 104, 23, string.Empty, string.Empty, "修改真实姓名"));
        AddDic(GetPtData(0, 104, 24, string.Empty, string.Empty, "修改昵称或头像"));
        AddDic(GetPtData(0, 104, 25, string.Empty, string.Empty, "进入场次"));
        AddDic(GetPtData(0, 105, 1, string.Empty, string.Empty, "存钱"));
        AddDic(GetPtData(0, 105, 2, string.Empty, string.Empty, "取钱"));
        AddDic(GetPtData(0, 105, 3, string.Empty, string.Empty, "转账"));
        AddDic(GetPtData(0, 105, 4, string.Empty, string.Empty, "设置密码"));
        AddDic(GetPtData(0, 105, 5, string.Empty, string.Empty, "修改密码"));
        AddDic(GetPtData(0, 105, 6, string.Empty, string.Empty, "银行记录"));
        AddDic(GetPtData(0, 106, 1, string.Empty, string.Empty, "获得好友信息"));
        AddDic(GetPtData(0, 106, 2, string.Empty, string.Empty, "添加好友"));
        AddDic(GetPtData(0, 106, 3, string.Empty, string.Empty, "好友添加通知"));
        AddDic(GetPtData(0, 106, 4, string.Empty, string.Empty, "好友添加回应"));
        AddDic(GetPtData(0, 106, 5, string.Empty, string.Empty, "互加好友成功"));
        AddDic(GetPtData(0, 106, 6, string.Empty, string.Empty, "发送聊天内容"));
        AddDic(GetPtData(0, 106, 7, string.Empty, string.Empty, "接受聊天内容"));
        AddDic(GetPtData(0, 106, 8, string.Empty, string.Empty, "获取好友列表"));
        AddDic(GetPtData(0, 106, 9, string.Empty, string.Empty, "添加群聊"));
        AddDic(GetPtData(0, 106, 10, string.Empty, string.Empty, "添加群聊成功"));
        AddDic(GetPtData(0, 106, 11, string.Empty, string.Empty, "获取群聊成员信息"));
        AddDic(GetPtData(0, 106, 12, string.Empty, string.Empty, "进入群聊"));
        AddDic(GetPtData(0, 106, 13, string.Empty, string.Empty, "离开群聊"));
        AddDic(GetPtData(0, 106, 14, string.Empty, string.Empty, "获取群聊列表"));
        AddDic(GetPtData(0, 106, 15, string.Empty, string.Empty, "邀请入群"));
        AddDic(GetPtData(0, 106, 16, string.Empty, string.Empty, "推荐进群成功"));
        AddDic(GetPtData(0, 106, 17, string.Empty, string.Empty, "删除好友"));
        AddDic(GetPtData(0, 106, 18, string.Empty, string.Empty, "退群"));
        // These two entries are the only ones in the first group that name both a request and a
        // response type. GetProtoDesc shows them in full.
        AddDic(GetPtData(0, 106, 19, "GroupKick", "GroupDeleteResult", "群主或者管理员踢出群成员"));
        AddDic(GetPtData(0, 106, 20, "GroupSetMemberPower", "GroupMemberPowerUpdate", "设置群权限"));
        AddDic(GetPtData(0, 106, 22, string.Empty, string.Empty, "管理员审核进群(客户端发送)"));
        AddDic(GetPtData(0, 106, 23, string.Empty, string.Empty, "获取审核列表(客户端发送)"));
        AddDic(GetPtData(0, 106, 24, string.Empty, string.Empty, "获取加好友申请列表"));
        AddDic(GetPtData(0, 106, 25, string.Empty, string.Empty, "修改群信息"));
        AddDic(GetPtData(0, 106, 27, string.Empty, string.Empty, "查询群用户信息"));
        AddDic(GetPtData(0, 106, 28, string.Empty, string.Empty, "设定新群主"));
        AddDic(GetPtData(0, 109, 1, string.Empty, string.Empty, "发送个人消息"));
        AddDic(GetPtData(0, 109, 2, string.Empty, string.Empty, "拉取个人消息"));
        AddDic(GetPtData(0, 109, 3, string.Empty, string.Empty, "推送个人消息给目标"));
        AddDic(GetPtData(0, 109, 4, string.Empty, string.Empty, "目标消息收取回应"));
        AddDic(GetPtData(0, 110, 1, string.Empty, string.Empty, "请求领取红包"));
        AddDic(GetPtData(0, 110, 2, string.Empty, string.Empty, "请求红包状态"));
        AddDic(GetPtData(0, 110, 3, string.Empty, string.Empty, "红包领取推送"));




        // This second block holds ids 500 to 508 with no 503 entries, which matches the 503
        // exclusion in both lookup methods.
        AddDic(GetPtData(0, 500, 0, string.Empty, string.Empty, "登录房间"));
        // Entry (500, 1) fills both names, so GetProtoDesc returns non-empty request and response
        // fields for it.
        AddDic(GetPtData(0, 500, 1, "LoginRoomRequest", "LoaderResponseLogon", "登录"));
        AddDic(GetPtData(0, 500, 2, string.Empty, string.Empty, "登出"));
        AddDic(GetPtData(0, 501, 1, string.Empty, string.Empty, "坐下钻石"));
        AddDic(GetPtData(0, 501, 2, string.Empty, string.Empty, "站起来"));
        AddDic(GetPtData(0, 501, 3, "LoaderRequestSit", string.Empty, "搓桌坐下金币"));
        AddDic(GetPtData(0, 501, 4, string.Empty, string.Empty, "机器人被踢，重新取钱进桌"));
        AddDic(GetPtData(0, 501, 5, string.Empty, string.Empty, "请求游戏开始"));
        AddDic(GetPtData(0, 502, 0, string.Empty, string.Empty, "框架类消息"));
        AddDic(GetPtData(0, 502, 1, "LoaderDeskInfoRequest", string.Empty, "请求桌子信息(桌子的基本信息，玩家信息)"));
        AddDic(GetPtData(0, 502, 2, "LoaderGameInfoRequest", string.Empty, "游戏信息(具体游戏)"));
        AddDic(GetPtData(0, 502, 3, string.Empty, string.Empty, "游戏状态"));
        AddDic(GetPtData(0, 504, 1, string.Empty, string.Empty, "请求解散桌子"));
        AddDic(GetPtData(0, 504, 2, string.Empty, string.Empty, "回应解散桌子"));
        AddDic(GetPtData(0, 505, 0, string.Empty, string.Empty, "通知类消息协议"));
        AddDic(GetPtData(0, 505, 1, string.Empty, string.Empty, "通知游戏开始"));
        AddDic(GetPtData(0, 505, 2, string.Empty, string.Empty, "通知桌子信息"));
        AddDic(GetPtData(0, 505, 3, string.Empty, string.Empty, "通知桌子成功解散"));
        AddDic(GetPtData(0, 505, 4, string.Empty, string.Empty, "通知桌子解散失败"));
        // Only the response type is set here, so GetProtoDesc renders an empty request field next
        // to UserSimpleInfo.
        AddDic(GetPtData(0, 505, 5, string.Empty, "UserSimpleInfo", "发送所有玩家信息(某个桌子)"));
        AddDic(GetPtData(0, 505, 6, string.Empty, string.Empty, "通知同意桌子解散"));
        AddDic(GetPtData(0, 505, 7, string.Empty, string.Empty, "通知桌子聊天"));
        AddDic(GetPtData(0, 505, 8, string.Empty, string.Empty, "通知桌子语音"));

        AddDic(GetPtData(0, 505, 9, string.Empty, string.Empty, "通知游戏结束"));
        AddDic(GetPtData(0, 505, 10, string.Empty, string.Empty, "通知当局游戏战绩"));
        AddDic(GetPtData(0, 505, 11, string.Empty, string.Empty, "通知当局游戏金币结算"));
        AddDic(GetPtData(0, 505, 12, string.Empty, string.Empty, "通知剩余等待准备时间"));



        AddDic(GetPtData(0, 505, 13, string.Empty, string.Empty, "通知玩家是否托管"));
        AddDic(GetPtData(0, 505, 14, string.Empty, string.Empty, "通知魔法表情"));

        AddDic(GetPtData(0, 505, 15, string.Empty, string.Empty, "通知桌子玩家坐满了"));
        AddDic(GetPtData(0, 505, 16, string.Empty, string.Empty, "通知房主桌子能开始了"));
        AddDic(GetPtData(0, 506, 1, string.Empty, string.Empty, "通知桌子(某个)玩家信息"));
        // Same pattern as (505, 5): an empty request and a UserSimpleInfo response.
        AddDic(GetPtData(0, 506, 2, string.Empty, "UserSimpleInfo", "坐下"));
        AddDic(GetPtData(0, 506, 3, string.Empty, string.Empty, "通知已经准备"));
        AddDic(GetPtData(0, 506, 4, string.Empty, string.Empty, "通知玩家离开"));
        AddDic(GetPtData(0, 506, 5, string.Empty, string.Empty, "通知玩家断线"));
        AddDic(GetPtData(0, 507, 0, string.Empty, string.Empty, "聊天协议"));
        AddDic(GetPtData(0, 507, 1, string.Empty, string.Empty, "聊天"));
        AddDic(GetPtData(0, 507, 2, string.Empty, string.Empty, "语音"));
        // Last registration. A lookup for any sub id under 508 other than 0 misses, which gives an
        // empty description or an error log.
        AddDic(GetPtData(0, 508, 0, string.Empty, string.Empty, "资源变化相关"));

    }
}
