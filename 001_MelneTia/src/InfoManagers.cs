// 以下管理器只在 xLua 的 DelegateBridge 里出现
public class BuyCoinInfoMangance { }
/// <summary>
/// Like the class above, each of these declares no fields or methods.
/// </summary>
public class BuyInfoManager { }
public class GameInfoManager { }
public class InviteNumInfoManager { }
public class LuckydrawInfoManager { }
public class NoticeInfoManager { }
public class RankInfoManager { }
