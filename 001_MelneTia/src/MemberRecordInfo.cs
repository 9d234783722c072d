/*
 * Collects one paged set of member records keyed by int; ClearData resets the paging counters and
 * the entries together so the set can be filled again from page 0.
 */
using System.Collections.Generic;
public class MemberRecordInfo
{
    public int index;
    public Dictionary<int, FriendGroupOneMemberInfo> memberInfoDic;
    public int pageSize;
    public int recordType;
    public int curPage;
    public int totalCount;
    public MemberRecordInfo(int id)
    {
        this.memberInfoDic = new Dictionary<int, FriendGroupOneMemberInfo>();
        this.pageSize = 200;
        this.index = id;
    }
    public void ClearData()
    {
        this.curPage = 0;
        this.totalCount = 0;
        this.memberInfoDic.Clear();
    }

    public List<FriendGroupOneMemberInfo> GetFriendGroupMbList()
    {
        List<FriendGroupOneMemberInfo> memberLists = new List<FriendGroupOneMemberInfo>();
        // Values come out in the dictionary's enumeration order, not sorted by key; an empty set
        // gives an empty list.
        Dictionary<int, FriendGroupOneMemberInfo>.Enumerator it = memberInfoDic.GetEnumerator();
        while(it.MoveNext())
        {
            memberLists.Add(it.Current.Value);
        }

        return memberLists;
    }
}
