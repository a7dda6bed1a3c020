// Stand-in for the SPAS protocol library's request and reply messages (SPASProtocol; the maker's library is not available here).
// One request per server call; replies shared where the calls answer alike. The server dispatches by the class name.
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace SPASProtocol
{
    #region Replies

    /// <summary>The reply of a call that answers only success or an error.</summary>
    [ProtoContract]
    public class EmptyReply : ProtocolMessage { }

    [ProtoContract]
    public class EncodedDataReply : ProtocolMessage
    {
        [ProtoMember(1)] public string EncodedData = string.Empty;
    }

    /// <summary>Ranking rows and the number of ranked users.</summary>
    [ProtoContract]
    public class RankingListReply : ProtocolMessage
    {
        [ProtoMember(1)] public List<RankingInfo> Rankings = new List<RankingInfo>();
        [ProtoMember(2)] public long TotalCount;
    }

    #endregion

    #region Service

    /// <summary>Login with the tracking device id: creates the account on first use. Sent without a session.</summary>
    [ProtoContract]
    public class LoginRequest : ProtocolMessage { }

    [ProtoContract]
    public class LoginReply : ProtocolMessage
    {
        [ProtoMember(1)] public string UserID;
        [ProtoMember(2)] public string SessionKey;
        [ProtoMember(3)] public string Nickname = string.Empty;
    }

    /// <summary>Reply: ServiceStatusInfo.</summary>
    [ProtoContract]
    public class ServiceStatusRequest : ProtocolMessage
    {
        [ProtoMember(1)] public MarketType MarketType;
    }

    [ProtoContract]
    public class ServerTimeRequest : ProtocolMessage { }

    [ProtoContract, CompatibilityLevel(CompatibilityLevel.Level300)]
    public class ServerTimeReply : ProtocolMessage
    {
        [ProtoMember(1)] public DateTime ServerTime;
    }

    #endregion

    #region User

    [ProtoContract]
    public class UserNicknameChangeRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string Nickname;
    }

    [ProtoContract]
    public class UserDataSaveRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string EncodedData;
    }

    /// <summary>Reply: EncodedDataReply.</summary>
    [ProtoContract]
    public class UserDataLoadRequest : ProtocolMessage { }

    [ProtoContract]
    public class UserDataGenerateMoveKeyRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string EncodedData;
    }

    [ProtoContract]
    public class UserDataGenerateMoveKeyReply : ProtocolMessage
    {
        [ProtoMember(1)] public string MoveKey;
    }

    /// <summary>Reply: EncodedDataReply. A key redeems once.</summary>
    [ProtoContract]
    public class UserDataLoadMoveKeyRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string MoveKey;
    }

    [ProtoContract]
    public class UserPublicDataSaveRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string DataKey;
        [ProtoMember(2)] public string EncodedData;
    }

    /// <summary>Reply: EncodedDataReply.</summary>
    [ProtoContract]
    public class UserPublicDataLoadRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string DataKey;
    }

    [ProtoContract]
    public class UserPublicDataRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string DataKey;
        [ProtoMember(2)] public List<string> UserIDs = new List<string>();
    }

    [ProtoContract]
    public class UserPublicDataReply : ProtocolMessage
    {
        [ProtoMember(1)] public List<UserPublicDataInfo> UserPublicDataList = new List<UserPublicDataInfo>();
    }

    #endregion

    #region Coupon and post

    /// <summary>Reply: RewardResultInfo.</summary>
    [ProtoContract]
    public class CouponUseRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string CouponCode;
    }

    [ProtoContract]
    public class PostListRequest : ProtocolMessage { }

    [ProtoContract]
    public class PostListReply : ProtocolMessage
    {
        [ProtoMember(1)] public List<PostInfo> PostList = new List<PostInfo>();
    }

    [ProtoContract]
    public class PostReceiveRequest : ProtocolMessage
    {
        [ProtoMember(1)] public List<long> PostIDs = new List<long>();
    }

    /// <summary>One RewardResultInfo per received post, in the order asked.</summary>
    [ProtoContract]
    public class PostReceiveReply : ProtocolMessage
    {
        [ProtoMember(1)] public List<RewardResultInfo> RewardResultList = new List<RewardResultInfo>();
    }

    #endregion

    #region Purchase

    [ProtoContract]
    public class PurchaseReadyRequest : ProtocolMessage
    {
        [ProtoMember(1)] public PurchasePlatformType Platform;
        [ProtoMember(2)] public string ProductID;
    }

    [ProtoContract]
    public class PurchaseReadyReply : ProtocolMessage
    {
        [ProtoMember(1)] public string DeveloperPayload;
    }

    [ProtoContract]
    public class PurchaseValidationRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string DeveloperPayload;
        [ProtoMember(2)] public string ProductID;
        [ProtoMember(3)] public string Receipt;
        [ProtoMember(4)] public PurchasePlatformType Platform;
        [ProtoMember(5)] public string Region;
    }

    [ProtoContract]
    public class PurchaseLogRequest : ProtocolMessage { }

    [ProtoContract]
    public class PurchaseLogReply : ProtocolMessage
    {
        [ProtoMember(1)] public List<PurchaseLogInfo> PurchaseLogList = new List<PurchaseLogInfo>();
    }

    #endregion

    #region Log

    [ProtoContract]
    public class LogCurrencyRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string CurrencyName;
        [ProtoMember(2)] public long Current;
        [ProtoMember(3)] public long Delta;
        [ProtoMember(4)] public string Description;
        [ProtoMember(5)] public string Option;
        [ProtoMember(6)] public string Extra;
    }

    [ProtoContract]
    public class LogCustomRequest : ProtocolMessage
    {
        [ProtoMember(1)] public List<string> Values = new List<string>();
    }

    #endregion

    #region Ranking

    [ProtoContract]
    public class RankingSetScoreRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string RankingKey;
        [ProtoMember(2)] public double Score;
    }

    /// <summary>Reply: RankingListReply with my row (none when unranked).</summary>
    [ProtoContract]
    public class RankingMyRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string RankingKey;
    }

    /// <summary>Reply: RankingListReply with the rows of ranks From .. From + Count - 1.</summary>
    [ProtoContract]
    public class RankingListRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string RankingKey;
        [ProtoMember(2)] public int From;
        [ProtoMember(3)] public int Count;
    }

    /// <summary>Reply: RankingListReply with my row of the period before the last reset and that period's size.</summary>
    [ProtoContract]
    public class RankingBeforeMyRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string RankingKey;
    }

    /// <summary>Saves the match data; a score of 0 keeps the stored score.</summary>
    [ProtoContract]
    public class RankingMatchDataSaveRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string RankingKey;
        [ProtoMember(2)] public string EncodedData;
        [ProtoMember(3)] public double Score;
    }

    /// <summary>Other users with match data scored within Min..Max, widened by RangeAdd up to SearchCount times until ResultCount are found.</summary>
    [ProtoContract]
    public class RankingMatchSearchRequest : ProtocolMessage
    {
        [ProtoMember(1)] public string RankingKey;
        [ProtoMember(2)] public double MinScore;
        [ProtoMember(3)] public double MaxScore;
        [ProtoMember(4)] public double RangeAdd;
        [ProtoMember(5)] public int SearchCount;
        [ProtoMember(6)] public int ResultCount;
    }

    [ProtoContract]
    public class RankingMatchSearchReply : ProtocolMessage
    {
        [ProtoMember(1)] public List<RankingMatchInfo> RankingMatchList = new List<RankingMatchInfo>();
    }

    #endregion
}
