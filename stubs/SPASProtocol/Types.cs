// Stand-in for the SPAS protocol library's enums and data types (SPASProtocol; the maker's library is not available here).
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace SPASProtocol
{
    /// <summary>Why a request failed. The purchase codes are the ranges the game drops a pending receipt for.</summary>
    public enum RequestErrorType
    {
        None = 0,
        kSuccess = None,
        UnknownError = 1,
        kInvalidRequest = 2,
        kInvalidSession = 3,
        kUserBanned = 4,
        kNicknameAlreadyExisted = 5,
        InvalidRquestForLoadMoveKeyUserData = 6,
        kCouponNotExisted = 7,
        kCouponExpired = 8,
        kAlreadyReceivedCoupon = 9,
        kCouponRewardAlreadyReceived = 10,
        kPostNotExisted = 11,
        kNotEnoughSearchResults = 12,
        PlayerNotMatched = kNotEnoughSearchResults,
        kPurchaseNotPaid = 200001,
        kPurchaseInvalidPayload = 400001,
    }

    public enum ServiceState
    {
        DEV = 0,
        INSPECTION = 1,
        CHECKING = 2,
        SERVICE = 3,
    }

    public enum ServerStateType
    {
        kInvalid = 0,
    }

    public enum MarketType
    {
        Editor = 0,
        AOS = 1,
    }

    public enum DevicePlatformType
    {
        Editor = 0,
        DPT_AOS = 1,
    }

    public enum PurchasePlatformType
    {
        Android = 0,
        iOS = 1,
        SkuSkuGoogle = 2,
    }

    /// <summary>The reply of ServiceStatus: versions, state, notice and where the data bundles are.</summary>
    [ProtoContract]
    public class ServiceStatusInfo : ProtocolMessage
    {
        [ProtoMember(1)] public int MinClientVersion;
        [ProtoMember(2)] public int AllowClientVersion;
        [ProtoMember(3)] public int NewClientVersion;
        [ProtoMember(4)] public string MarketUrl = string.Empty;
        [ProtoMember(5)] public ServiceState State;
        [ProtoMember(6)] public string Notice = string.Empty;
        [ProtoMember(7)] public string Bundle = string.Empty;
    }

    [ProtoContract]
    public class RankingInfo
    {
        [ProtoMember(1)] public string UserID;
        [ProtoMember(2)] public long Rank;
        [ProtoMember(3)] public double Score;
    }

    [ProtoContract]
    public class RankingMatchInfo
    {
        [ProtoMember(1)] public string UserID;
        [ProtoMember(2)] public long Rank;
        [ProtoMember(3)] public double Score;
        [ProtoMember(4)] public string EncodedData;
    }

    [ProtoContract]
    public class UserPublicDataInfo
    {
        [ProtoMember(1)] public string DataKey;
        [ProtoMember(2)] public string UserID;
        [ProtoMember(3)] public string EncodedData;
    }

    /// <summary>One reward: RewardType 0 is a package_table id, otherwise a cost type; Param is a unit suffix of Amount.</summary>
    [ProtoContract]
    public class RewardInfo
    {
        [ProtoMember(1)] public int RewardType;
        [ProtoMember(2)] public int TypeID;
        [ProtoMember(3)] public double Amount;
        [ProtoMember(4)] public string Param = string.Empty;
    }

    /// <summary>The rewards of one coupon or one post; the reply of CouponUse.</summary>
    [ProtoContract]
    public class RewardResultInfo : ProtocolMessage
    {
        [ProtoMember(1)] public List<RewardInfo> RewardList = new List<RewardInfo>();
    }

    /// <summary>A server post. The *Type members say how to show the text: 2 = a string key.</summary>
    [ProtoContract, CompatibilityLevel(CompatibilityLevel.Level300)]
    public class PostInfo
    {
        [ProtoMember(1)] public long PostID;
        [ProtoMember(2)] public string Title = string.Empty;
        [ProtoMember(3)] public int TitleType;
        [ProtoMember(4)] public string Sender = string.Empty;
        [ProtoMember(5)] public int SenderType;
        [ProtoMember(6)] public string Message = string.Empty;
        [ProtoMember(7)] public int MessageType;
        [ProtoMember(8)] public RewardInfo Reward;
        [ProtoMember(9)] public DateTime ExpiredTime;
    }

    [ProtoContract]
    public class PurchaseLogInfo
    {
        [ProtoMember(1)] public string ProductID;
    }
}
