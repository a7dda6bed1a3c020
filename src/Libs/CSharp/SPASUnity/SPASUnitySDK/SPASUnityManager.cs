namespace SPASUnity
{
    using PelbeLor.Library;
    using SPASProtocol;
    using SPASUnity.Networks;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The front of the SPAS server SDK: each call sends its request message through NetworkManager to
    /// NetworkConfig.RequestUrl and hands the reply to the caller's callbacks. StartService logs in with the
    /// tracking device id; every other call but ServiceStatus and ServerTime needs that session.
    /// </summary>
    public class SPASUnityManager : TMonoSingleton<SPASUnityManager>
    {
        public static event Action UserBannedEvent;

        private bool m_isEnableService;
        private bool m_isStartingService;
        private string m_userID = string.Empty;
        private string m_nickname = string.Empty;

        public static void Initialize(string serviceID, string serviceSecret)
        {
            if (null == TMonoSingleton<NetworkManager>.Instance)
            {
                TMonoSingleton<NetworkManager>.Create();
            }
            if (null == Instance)
            {
                Create();
            }
            NetworkManager.Instance.SetService(new ServiceAuthInfo { ServiceID = serviceID, ServiceSecret = serviceSecret });
        }

        public override void Initialize()
        {
            // Until a login answers, requests carry an empty session, which the server refuses.
            NetworkManager.Instance.SetSession(new SessionAuthInfo());
        }

        public override void Destroy()
        {
            this.m_isEnableService = false;
        }

        private void request<T, U>(T message, Action<U> OnSuccessed, Action<RequestErrorType> OnFailed, bool needAuth = true) where T: IEncodable, IMessage where U: class, IMessage, new()
        {
            NetworkManager.Instance.RequestMessage<T, U>(message, OnSuccessed, delegate (RequestErrorType error) {
                if (RequestErrorType.kInvalidSession == error)
                {
                    this.m_isEnableService = false;
                }
                else if (RequestErrorType.kUserBanned == error && null != UserBannedEvent)
                {
                    UserBannedEvent();
                }
                OnFailed(error);
            }, needAuth);
        }

        #region Service

        public void SetTracking(string deviceID, MarketType marketType, DevicePlatformType platformType, string country, string clientVersion)
        {
            NetworkManager.Instance.SetTracking(new TrackingInfo { DeviceID = deviceID, MarketType = marketType, DevicePlatformType = platformType, Country = country, ClientVersion = clientVersion });
        }

        public void StartService()
        {
            if (this.m_isStartingService)
            {
                return;
            }
            this.m_isStartingService = true;
            this.request<LoginRequest, LoginReply>(new LoginRequest(), delegate (LoginReply reply) {
                this.m_isStartingService = false;
                this.m_userID = reply.UserID;
                this.m_nickname = reply.Nickname;
                NetworkManager.Instance.SetSession(new SessionAuthInfo { UserID = reply.UserID, SessionKey = reply.SessionKey });
                this.m_isEnableService = true;
            }, delegate (RequestErrorType error) {
                this.m_isStartingService = false;
            }, false);
        }

        public bool IsEnableService()
        {
            return this.m_isEnableService;
        }

        public bool IsStartingService()
        {
            return this.m_isStartingService;
        }

        public void ServiceStatus(MarketType marketType, Action<ServiceStatusInfo> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<ServiceStatusRequest, ServiceStatusInfo>(new ServiceStatusRequest { MarketType = marketType }, OnSuccessed, OnFailed, false);
        }

        public void ServerTime(Action<DateTime> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<ServerTimeRequest, ServerTimeReply>(new ServerTimeRequest(), reply => OnSuccessed(reply.ServerTime), OnFailed, false);
        }

        public string UserID
        {
            get
            {
                return this.m_userID;
            }
        }

        public string Nickname
        {
            get
            {
                return this.m_nickname;
            }
        }

        #endregion

        #region User

        public void UserNicknameChange(string nickname, Action OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<UserNicknameChangeRequest, EmptyReply>(new UserNicknameChangeRequest { Nickname = nickname }, delegate (EmptyReply reply) {
                this.m_nickname = nickname;
                OnSuccessed();
            }, OnFailed);
        }

        public void UserDataSave(string encodedData, Action OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<UserDataSaveRequest, EmptyReply>(new UserDataSaveRequest { EncodedData = encodedData }, reply => OnSuccessed(), OnFailed);
        }

        public void UserDataLoad(Action<string> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<UserDataLoadRequest, EncodedDataReply>(new UserDataLoadRequest(), reply => OnSuccessed(reply.EncodedData), OnFailed);
        }

        public void UserDataGenerateMoveKey(string encodedData, Action<string> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<UserDataGenerateMoveKeyRequest, UserDataGenerateMoveKeyReply>(new UserDataGenerateMoveKeyRequest { EncodedData = encodedData }, reply => OnSuccessed(reply.MoveKey), OnFailed);
        }

        public void UserDataLoadMoveKey(string moveKey, Action<string> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<UserDataLoadMoveKeyRequest, EncodedDataReply>(new UserDataLoadMoveKeyRequest { MoveKey = moveKey }, reply => OnSuccessed(reply.EncodedData), OnFailed);
        }

        public void UserPublicDataSave(string dataKey, string encodedData, Action OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<UserPublicDataSaveRequest, EmptyReply>(new UserPublicDataSaveRequest { DataKey = dataKey, EncodedData = encodedData }, reply => OnSuccessed(), OnFailed);
        }

        public void UserPublicDataLoad(string dataKey, Action<string> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<UserPublicDataLoadRequest, EncodedDataReply>(new UserPublicDataLoadRequest { DataKey = dataKey }, reply => OnSuccessed(reply.EncodedData), OnFailed);
        }

        public void UserPublicData(string dataKey, List<string> userIDs, Action<List<UserPublicDataInfo>> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<UserPublicDataRequest, UserPublicDataReply>(new UserPublicDataRequest { DataKey = dataKey, UserIDs = userIDs }, reply => OnSuccessed(reply.UserPublicDataList), OnFailed);
        }

        #endregion

        #region Coupon and post

        public void CouponUse(string couponCode, Action<RewardResultInfo> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<CouponUseRequest, RewardResultInfo>(new CouponUseRequest { CouponCode = couponCode }, OnSuccessed, OnFailed);
        }

        public void PostList(Action<List<PostInfo>> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<PostListRequest, PostListReply>(new PostListRequest(), reply => OnSuccessed(reply.PostList), OnFailed);
        }

        public void PostReceive(List<long> postIDs, Action<List<RewardResultInfo>> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<PostReceiveRequest, PostReceiveReply>(new PostReceiveRequest { PostIDs = postIDs }, reply => OnSuccessed(reply.RewardResultList), OnFailed);
        }

        #endregion

        #region Purchase

        public void PurchaseReady(PurchasePlatformType platformType, string productID, Action<string> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<PurchaseReadyRequest, PurchaseReadyReply>(new PurchaseReadyRequest { Platform = platformType, ProductID = productID }, reply => OnSuccessed(reply.DeveloperPayload), OnFailed);
        }

        public void PurchaseValidation(string developerPayload, string productID, string receipt, PurchasePlatformType platformType, string region, Action OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            PurchaseValidationRequest message = new PurchaseValidationRequest { DeveloperPayload = developerPayload, ProductID = productID, Receipt = receipt, Platform = platformType, Region = region };
            this.request<PurchaseValidationRequest, EmptyReply>(message, reply => OnSuccessed(), OnFailed);
        }

        public void PurchaseLog(Action<List<PurchaseLogInfo>> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<PurchaseLogRequest, PurchaseLogReply>(new PurchaseLogRequest(), reply => OnSuccessed(reply.PurchaseLogList), OnFailed);
        }

        #endregion

        #region Log

        public void LogCurrency(string currencyName, long current, long delta, string description, string option, string extra, Action OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            LogCurrencyRequest message = new LogCurrencyRequest { CurrencyName = currencyName, Current = current, Delta = delta, Description = description, Option = option, Extra = extra };
            this.request<LogCurrencyRequest, EmptyReply>(message, reply => OnSuccessed(), OnFailed);
        }

        public void LogCustom(string value1, string value2, string value3, string value4, string value5, Action OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            LogCustomRequest message = new LogCustomRequest { Values = new List<string> { value1, value2, value3, value4, value5 } };
            this.request<LogCustomRequest, EmptyReply>(message, reply => OnSuccessed(), OnFailed);
        }

        #endregion

        #region Ranking

        public void RankingSetScore(string rankingKey, double score, Action OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<RankingSetScoreRequest, EmptyReply>(new RankingSetScoreRequest { RankingKey = rankingKey, Score = score }, reply => OnSuccessed(), OnFailed);
        }

        /// <summary>My row (none when unranked) and the number of ranked users.</summary>
        public void RankingMy(string rankingKey, Action<List<RankingInfo>, long> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<RankingMyRequest, RankingListReply>(new RankingMyRequest { RankingKey = rankingKey }, reply => OnSuccessed(reply.Rankings, reply.TotalCount), OnFailed);
        }

        /// <summary>The rows of ranks from .. from + count - 1 and the number of ranked users.</summary>
        public void RankingList(string rankingKey, int from, int count, Action<List<RankingInfo>, long> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<RankingListRequest, RankingListReply>(new RankingListRequest { RankingKey = rankingKey, From = from, Count = count }, reply => OnSuccessed(reply.Rankings, reply.TotalCount), OnFailed);
        }

        /// <summary>My row of the period before the last reset (none when unranked) and that period's number of users.</summary>
        public void RankingBeforeMy(string rankingKey, Action<List<RankingInfo>, long> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<RankingBeforeMyRequest, RankingListReply>(new RankingBeforeMyRequest { RankingKey = rankingKey }, reply => OnSuccessed(reply.Rankings, reply.TotalCount), OnFailed);
        }

        /// <summary>Saves my match data; a score of 0 keeps the stored score.</summary>
        public void RankingMatchDataSave(string rankingKey, string encodedData, double score, Action OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            this.request<RankingMatchDataSaveRequest, EmptyReply>(new RankingMatchDataSaveRequest { RankingKey = rankingKey, EncodedData = encodedData, Score = score }, reply => OnSuccessed(), OnFailed);
        }

        /// <summary>resultCount other users scored within minScore .. maxScore, the range widened by rangeAdd up to searchCount times; fewer is kNotEnoughSearchResults.</summary>
        public void RankingMatchSearch(string rankingKey, double minScore, double maxScore, double rangeAdd, int searchCount, int resultCount, Action<List<RankingMatchInfo>> OnSuccessed, Action<RequestErrorType> OnFailed)
        {
            RankingMatchSearchRequest message = new RankingMatchSearchRequest { RankingKey = rankingKey, MinScore = minScore, MaxScore = maxScore, RangeAdd = rangeAdd, SearchCount = searchCount, ResultCount = resultCount };
            this.request<RankingMatchSearchRequest, RankingMatchSearchReply>(message, reply => OnSuccessed(reply.RankingMatchList), OnFailed);
        }

        #endregion
    }
}
