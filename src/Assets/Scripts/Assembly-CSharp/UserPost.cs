using PelbeLor.Library;
using SPASProtocol;
using SPASUnity;
using System;
using System.Collections.Generic;

/// <summary>
/// 서버 우편함: the posts the server holds for the user (UserManager.userPost); the client's own posts are
/// DSClientData.PostInfoList.
/// </summary>
public class UserPost
{
    public List<PostInfo> postInfos = new List<PostInfo>();

    /// <summary>
    /// 새 우편 확인: reloads the list from the server; taskDone is called on failure too (the list is kept).
    /// </summary>
    public void CheckNewPosts(Action taskDone)
    {
        SPASUnityManager.Instance.PostList(
            (postList) =>
            {
                postInfos = postList;
                RemoveExpiredPost();
                if (null != taskDone)
                {
                    taskDone();
                }
            },
            (error) =>
            {
                if (null != taskDone)
                {
                    taskDone();
                }
            });
    }

    public void RemoveExpiredPost()
    {
        DateTime utcTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
        postInfos.RemoveAll(x => x.ExpiredTime <= utcTime);
    }

    public void GetPost(long postId, Action<List<RewardResultInfo>> result)
    {
        GetPosts(new List<long> { postId }, result);
    }

    /// <summary>
    /// 우편 받기: one RewardResultInfo per post; received posts leave the list. null when the server refuses.
    /// </summary>
    public void GetPosts(List<long> postIds, Action<List<RewardResultInfo>> result)
    {
        SPASUnityManager.Instance.PostReceive(postIds,
            (rewardResultList) =>
            {
                postInfos.RemoveAll(x => postIds.Contains(x.PostID));
                result(rewardResultList);
            },
            (error) => result(null));
    }
}
