using UnityEngine;

public enum GameState : uint
{
    // Free status.
    GS_STATUS_FREE = 0,

    // Play game.
    GS_STATUS_PLAYING = 1
}

/// <summary>
/// Ranks rise from 1 to 4; SCORE_TOP (5) is one past the highest.
/// </summary>
public enum GAME_SCORE_TOP
{

    SCORE_TOP_NULL = 0,       // 未知

    SCORE_TOP_YinDing = 1,     // 银顶玩家

    SCORE_TOP_JinDing = 2,     // 金顶玩家

    SCORE_TOP_YangGuangDing = 3,     // 阳光顶玩家	   

    SCORE_TOP_ZuanShiDing = 4,     // 钻石顶玩家	

    /// <summary>
    /// One past SCORE_TOP_ZuanShiDing.
    /// </summary>
    SCORE_TOP = 5,     // 未知
}

/// <summary>
/// PLAY_SITE (4) equals the number of seats, so seat indexes run 0 to 3.
/// </summary>
public enum GAME_SITE
{// 析： <Unity / 百人大逃杀> 四方位置                 
    SITE_EAST = 0,
    SITE_NORTH = 1,
    SITE_WEST = 2,
    SITE_SOUTH = 3,
    PLAY_SITE = 4,

}

/// <summary>
/// PLAY_TYPE (7) equals the number of rule options above it.
/// </summary>
public enum Game_TYPE
{
    TYPE_YouFeng = 0,       //  有风牌

    TYPE_WuFeng = 1,        //  无风牌

    TYPE_KaiKouFan = 2,     //  开口番
    TYPE_KouKouFan = 3,     //  扣口番

    TYPE_LianLaiJiaFan = 4,      //  连来加番

    TYPE_XiaDaYu = 5,       //  下大雨

    TYPE_FangZuoBi = 6,     //  防左臂

    PLAY_TYPE = 7
}
/// <summary>
/// Chi has a general code (1) and three placement variants (2 to 4).
/// </summary>
public enum MJ_ACTION    // 纯粹麻将动作集合
{
    ACTION_NO = 0,    // 无操作
    ACTION_CHI = 1,    // 吃操作
    ACTION_CHI_FRONT = 2,    // 吃牌前置
    ACTION_CHI_MID = 3,    // 吃牌中置位
    ACTION_CHI_BACK = 4,    // 吃牌后置位
    ACTION_PENG = 5,    // 碰牌
    ACTION_GANG = 6,    // 杠牌
    ACTION_AN_GANG = 7,    // 暗杠
    ACTION_BU_GANG = 8,    // 补杠
    ACTION_MING_GANG = 9,    // 明杠
    ACTION_CHI_TNG = 10,    // 吃听
    ACTION_TING_PAI = 11,    // 听牌
    ACTION_HU = 12,    // 胡牌
    ACTION_PASS = 13,    // 过
    ACTION_QiangGang = 14,    // 抢杠胡
}
/// <summary>
/// Single seats are bits 0x01 to 0x08 and combinations are ORs of them, e.g. 0x0A = 0x08 | 0x02 and
/// 0x0E is every seat except BEN_JIA.
/// </summary>
public enum MJ_STATION    // 纯粹麻将座位定义
{
    MJ_STATION_NO = 0x00, // 处于默认状态
    MJ_STATION_BEN_JIA = 0x01, // 本家
    MJ_STATION_XIA_JIA = 0x02, // 下家 
    MJ_STATION_DUI_JIA = 0x04, // 对家
    MJ_STATION_SHANG_JIA = 0x08, // 上家
    MJ_STATION_SHANG_XIA_JIA = 0x0A, // 上家 + 下家
    MJ_STATION_SHANG_DUI_JIA = 0x0C, // 上家 + 对家 
    MJ_STATION_DUI_XIA_JIA = 0x06, // 下家 + 对家
    MJ_STATION_ALL_JIA = 0x0E, // 所有这家 在放杠的时候所有玩家输一局 

    /// <summary>
    /// All four seat bits set: 0x01 | 0x02 | 0x04 | 0x08.
    /// </summary>
    COUNT = 0X0F,
}
public enum MJ_GANG_FEN_TYPE
{
    MJ_GANG_FEN_TYPE_NO = 0x00, // 无杠分 
    MJ_GANG_FEN_TYPE_AN_GANG = 0x01, // 暗杠
    MJ_GANG_FEN_TYPE_MING_GANG = 0x02, // 明杠
    MJ_GANG_FEN_TYPE_BU_GANG = 0x03, // 补杠
    MJ_GANG_FEN_TYPE_BEI_AN_GANG = 0x04, // 被暗杠 
    MJ_GANG_FEN_TYPE_FANG_GANG = 0x05, // 放杠 
    MJ_GANG_FEN_TYPE_BEI_BU_GANG = 0x06, // 被补杠 
    MJ_GANG_FEN_TYPE_FANG_BU_GANG = 0x07, // 放补杠 

    /// <summary>
    /// Equals the number of gang score types, 0x00 to 0x07.
    /// </summary>
    Count = 8,
}


/// <summary>
/// 胡牌类型
/// </summary>
enum MJ_HUPAI    // 纯粹麻将胡牌类型
{
    HUPAI_NO = 0x00, //  没有胡牌
    HUPAI_ZiMo = 0x01, // 自摸
    HUPAI_DianPao = 0x02, // 点炮
    HUPAI_XiaoHu = 0x03, // 小胡
    HUPAI_DaHu = 0x04, // 大胡 
    HUPAI_GangShangKaiHua = 0x05, // 杠上开花
    HUPAI_QiangGangHu = 0x06, // 抢杠胡
    HUPAI_DuiDuiHu = 0x07, // 碰碰胡 
    HUPAI_QingYiSe = 0x08, // 清一色 
    HUPAI_JiangYiSe = 0x09, // 将一色
    HUPAI_QuanQiuRen = 0x0A, // 全求人 
    HUPAI_HaiDiLaoYue = 0x0B, // 海底捞月 
    HUPAI_FengYiSe = 0x0C, // 风一色
    HUPAI_RuanHu = 0x0D, // 软胡
    HUPAI_YingHu = 0x0E, // 硬胡 
    HUPAI_MingGang = 0x0F, // 明杠 
    HUPAI_AnGang = 0x10, // 暗杠 
    HUPAI_KaiKou = 0x11, // 开口 
    HUPAI_HongZhongGang = 0x12, // 红中杠 
    HUPAI_LaiZiGang = 0x13, // 赖子杠 
    HUPAI_FaCaiGang = 0x14, // 发财杠
    HUPAI_LianLai = 0x15, // 连摸
    HUPAI_XuGang = 0x16, // 可以续杠
    HUPAI_SiLai = 0x17, // 四喜杠
    /// <summary>
    /// Implicit value 0x18 (24), one past HUPAI_SiLai.
    /// </summary>
    HUPAI_MAX_TYPE,
}
/// <summary>
/// No access modifier, so this enum is internal to its assembly.
/// </summary>
enum MJ_STATUS_NOTIFY    // 纯粹麻将状态通知类型
{
    NOTY_ZhuPai = 0, //主牌
    NOTY_Chi = 1, // 吃
    NOTY_Peng = 2, // 碰
    NOTY_Gang = 3, // 杠
    NOTY_Hu = 4,   //胡
    NOTY_CanAction = 5, // 可操作
    NOTY_Ting = 6, // 听
    NOTY_QiangGang = 7, // 抢杠
    /// <summary>
    /// Implicit value 8, one past NOTY_QiangGang.
    /// </summary>
    NOTI_COUNT
}
