using R_Tools;

/// <summary>
/// One entry of NetProtoMap's table: a message's main and sub id, the names of its request and
/// response types, and what it is for.
/// </summary>
public class ProtoData
{
    public int gameId;
    public int id;
    public int sub_id;
    public string request;
    public string response;
    public string desc;

    public void Print()
    {
        Debuger.Log("Proto id:" + id + ",sub_id:" + sub_id + ",request:" + request + ",response:" + response + ",desc:" + desc);
    }
}
