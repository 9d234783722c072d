/*
 * Holds the names of the events that pass through EventMgr. Each constant's value is the same text
 * as its own name. EventMgr keys its listener table by that string, so a listener only receives an
 * event when both sides use the same constant or an identical literal. The constants carry no
 * payload type; the value that goes with each event is decided where it is queued.
 */
namespace Framework
{
    /// <summary>
    /// 事件名
    /// </summary>
    public static class EventConst
    {
        /// <summary>
        /// Keys are plain strings compared with the dictionary's default equality, so case matters:
        /// "Update_Money" and "update_money" would be two different events.
        /// </summary>
        public const string BinkCard_List = "BinkCard_List";
        /// <summary>
        /// NetworkManager queues this on a successful connection, with UILogin's selected
        /// AccountLoginType as the value.
        /// </summary>
        public const string ConnectNetToLogin = "ConnectNetToLogin";
        public const string GetPhoneContacts = "GetPhoneContacts";
        public const string GrowOnline_NextPage = "GrowOnline_NextPage";
        public const string ReceiveNotice = "ReceiveNotice";
        public const string UIAccountSafety_RespSetLoginPwd = "UIAccountSafety_RespSetLoginPwd";
        public const string UIAccountSafety_RespSetPayPwd = "UIAccountSafety_RespSetPayPwd";
        public const string UIAccountSafety_VerLoginPwd = "UIAccountSafety_VerLoginPwd";
        public const string UIChatFriend_FaceItem = "UIChatFriend_FaceItem";
        public const string UIChatFriend_Notify = "UIChatFriend_Notify";
        public const string UIChatFriend_PhotoCallBack = "UIChatFriend_PhotoCallBack";
        public const string UIChatFriend_SendResp = "UIChatFriend_SendResp";
        public const string UIChatFriend_StopYuYin = "UIChatFriend_StopYuYin";
        public const string UIChatGame_LuckMoney = "UIChatGame_LuckMoney";
        public const string UIChatGame_UIChatFriend_Notify = "UIChatGame_UIChatFriend_Notify";
        public const string UIChatGame_UpdateRedPacketState = "UIChatGame_UpdateRedPacketState";
        public const string UIChatGame_UpdateTransRedPacketState = "UIChatGame_UpdateTransRedPacketState";
        public const string UIChatRecord_AddChatRecord = "UIChatRecord_AddChatRecord";
        public const string UIChatRecord_UpdateChatRecord = "UIChatRecord_UpdateChatRecord";
        public const string UICrowCheckMbList_UpdateList = "UICrowCheckMbList_UpdateList";
        public const string UICrowInviteList_UpdateList = "UICrowInviteList_UpdateList";
        public const string UICrowMemberList_NextPage = "UICrowMemberList_NextPage";
        public const string UICrowMemberList_RefreshData = "UICrowMemberList_RefreshData";
        public const string UICrowMemberList_SeachMbInfo = "UICrowMemberList_SeachMbInfo";
        public const string UICrowMemberList_ShowOper = "UICrowMemberList_ShowOper";
        public const string UICrowOnlineMemberList_DelMember = "UICrowOnlineMemberList_DelMember";
        public const string UICrowOnlineMemberList_ShowOper = "UICrowOnlineMemberList_ShowOper";
        public const string UIFreshCrowInfoList = "UIFreshCrowInfoList";
        public const string UIFreshDealPacket = "UIFreshDealPacket";
        public const string UIGetEarningData = "UIGetEarningData";
        public const string UIIconNickName_Fresh = "UIIconNickName_Fresh";
        public const string UILogin_3rdLogin = "UILogin_3rdLogin";
        /// <summary>
        /// FriendDataMode queues this through QueueEvent with no value after storing a batch of
        /// friend requests, so listeners receive a null value.
        /// </summary>
        public const string UILogin_ADDfRDNotify = "UILogin_ADDfRDNotify";
        public const string UILogin_FindPwd = "UILogin_FindPwd";
        public const string UILogin_JumpToLobby = "UILogin_JumpToLobby";
        public const string UILogin_RedPoint = "UILogin_RedPoint";
        public const string UIMoneyDetail_NextPage = "UIMoneyDetail_NextPage";
        public const string UIOpenRedPacket_LuckMoney = "UIOpenRedPacket_LuckMoney";
        /// <summary>
        /// FriendDataMode queues this with the FriendInfoData read from a 106/1 reply, carried as
        /// an object.
        /// </summary>
        public const string UISanReq_FriendInfo = "UISanReq_FriendInfo";
        public const string UIWalletEarnings_NextPage = "UIWalletEarnings_NextPage";
        public const string UIWalletRecord_NextPage = "UIWalletRecord_NextPage";
        public const string Update_FuLiConfig = "Update_FuLiConfig";
        public const string Update_Money = "Update_Money";
        public const string Update_SelectBank = "Update_SelectBank";
    }
}
