/*
 * Checks NetProtoMap, the single shared table that describes each protocol id and sub-id pair. It
 * also checks that the network layer logs these descriptions for what it sends and receives and
 * logs an error for an unknown pair. Adding a pair that already exists throws ArgumentException.
 */
using System;
using System.Linq;
using Framework;
using MySocket;
using UnityEngine;
using Xunit;

public class ProtocolTableTests
{
    [Fact]
    public void DescribesKnownPairsAndNothingElse()
    {
        Engine.Start();
        var map = NetProtoMap.GetInstance();
        Assert.Same(map, NetProtoMap.GetInstance());
        // A description is a fragment of a quoted, key-value string that starts after an opening
        // quote. Unknown pairs, including an unknown sub-id of a known id, give an empty string.
        Assert.Equal("\", \"request\":\"LoginRoomRequest\", \"response\":\"LoaderResponseLogon\", \"desc\":\"登录\"", map.GetProtoDesc(500, 1));
        Assert.Equal("\", \"request\":\"GroupKick\", \"response\":\"GroupDeleteResult\", \"desc\":\"群主或者管理员踢出群成员\"", map.GetProtoDesc(106, 19));
        Assert.Equal(string.Empty, map.GetProtoDesc(503, 0));
        Assert.Equal(string.Empty, map.GetProtoDesc(110, 99));
        Assert.Equal(string.Empty, map.GetProtoDesc(999, 1));
    }

    [Fact]
    public void TheNetworkLayerNamesWhatItSendsAndReceivesAndLogsAnErrorForAMiss()
    {
        var log = Engine.CaptureLog();
        Game.LogIn();
        // The login request sent and its reply received.
        Assert.Equal(2, log.Count(e => e == ("Proto id:101,sub_id:1,request:,response:,desc:通过账号(用户名)登录", LogType.Log)));
        var network = (NetworkManager)AppFacade.Instance.GetManager("NetworkManager");
        // Id 999 is not in the table, so sending it logs the miss as an error.
        network.SendMessage(MsgHead.Pack(999, 1, 0, new byte[0]), true);
        Assert.Contains(("Can't Finde Proto id:999,sub_id:1", LogType.Error), log);
    }

    [Fact]
    public void RepeatedKeysThrow()
    {
        Engine.Start();
        var map = NetProtoMap.GetInstance();
        // Pair 101, 1 is already in the table after the engine start, so adding it again throws.
        Assert.Throws<ArgumentException>(() => map.AddDic(map.GetPtData(7, 101, 1, "", "", "again")));
        // AddLdGame keys entries by the first and third arguments. A second entry for 42 and 5
        // throws even with a different middle id, and the first entry stays.
        map.AddLdGame(map.GetPtData(42, 1, 5, "", "", "first"));
        Assert.Throws<ArgumentException>(() => map.AddLdGame(map.GetPtData(42, 2, 5, "", "", "other id, same game and sub")));
        Assert.Equal("first", map.mainLoaderGameMsg[42][5].desc);
    }
}
