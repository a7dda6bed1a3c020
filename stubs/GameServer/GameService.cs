// Stand-in for the game's server (SPAS): the calls. Decodes a RequestPacket, checks the session, dispatches by
// message type and answers from the state file (accounts, user data, move keys, rankings, purchases, logs) and
// the server's own data files (coupons.json, posts.json, rankings.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using SPASProtocol;
using SPASProtocol.Utility;

public class ServerSettings
{
    public string DataPath;
    public ServiceState State;
    public string Notice;
    public string BundleUrl;
    public int MinClientVersion;
    public int AllowClientVersion;
    public int NewClientVersion;
    public string MarketUrl;
}

public class RequestException : Exception
{
    public readonly RequestErrorType Error;

    public RequestException(RequestErrorType error) : base(error.ToString())
    {
        Error = error;
    }
}

public class GameService
{
    #region Data

    public class Account
    {
        public string UserID;
        public string DeviceID;
        public string Nickname = string.Empty;
        public string SessionKey;
        public long LastRequestNum;
        public bool Banned;
        public string UserData = string.Empty;
        public Dictionary<string, string> PublicData = new Dictionary<string, string>();
        public List<string> UsedCoupons = new List<string>();
        public List<long> ReceivedPosts = new List<long>();
        public List<Purchase> Purchases = new List<Purchase>();
    }

    public class Purchase
    {
        public string UserID;
        public string ProductID;
        public string DeveloperPayload;
        public PurchasePlatformType Platform;
        public string Region;
        public DateTime Time;
    }

    public class RankEntry
    {
        public string UserID;
        public double Score;
        public string EncodedData = string.Empty;
        public DateTime Updated;
    }

    /// <summary>The entries of the running period and the ranked snapshot of the period before it.</summary>
    public class Ranking
    {
        public DateTime PeriodStart;
        public Dictionary<string, RankEntry> Entries = new Dictionary<string, RankEntry>();
        public List<RankEntry> Previous = new List<RankEntry>();
    }

    public class LogEntry
    {
        public DateTime Time;
        public string UserID;
        public string Kind;
        public List<string> Values;
    }

    public class State
    {
        public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        public Dictionary<string, string> MoveKeys = new Dictionary<string, string>();
        public Dictionary<string, Purchase> PendingPurchases = new Dictionary<string, Purchase>();
        public Dictionary<string, Ranking> Rankings = new Dictionary<string, Ranking>();
        public List<LogEntry> Logs = new List<LogEntry>();
    }

    public class Coupon
    {
        public string Group = string.Empty;
        public DateTime ExpiredTime = DateTime.MaxValue;
        public List<RewardInfo> Rewards = new List<RewardInfo>();
    }

    /// <summary>Resets at ResetHour in UTC+UtcOffsetHours: daily, or weekly on WeeklyResetDay for WeeklyKeys.</summary>
    public class RankingSettings
    {
        public int UtcOffsetHours;
        public int ResetHour;
        public DayOfWeek WeeklyResetDay = DayOfWeek.Monday;
        public List<string> WeeklyKeys = new List<string>();
    }

    #endregion

    private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions
    {
        IncludeFields = true,
        WriteIndented = true,
        Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() },
    };

    private readonly object m_lock = new object();
    private readonly Random m_random = new Random();
    private readonly ServerSettings m_settings;
    private readonly State m_state;
    private readonly Dictionary<string, Coupon> m_coupons;
    private readonly List<PostInfo> m_posts;
    private readonly RankingSettings m_rankingSettings;

    public GameService(ServerSettings settings, string dataFolder)
    {
        m_settings = settings;
        m_state = File.Exists(settings.DataPath) ? read<State>(settings.DataPath) : new State();
        m_coupons = new Dictionary<string, Coupon>(read<Dictionary<string, Coupon>>(Path.Combine(dataFolder, "coupons.json")), StringComparer.OrdinalIgnoreCase);
        m_posts = read<List<PostInfo>>(Path.Combine(dataFolder, "posts.json"));
        m_rankingSettings = read<RankingSettings>(Path.Combine(dataFolder, "rankings.json"));
    }

    private static T read<T>(string path)
    {
        return JsonSerializer.Deserialize<T>(File.ReadAllText(path), s_json);
    }

    /// <summary>Answers one encoded RequestPacket; the state is written after every answered call.</summary>
    public ResultPacket Handle(byte[] body)
    {
        lock (m_lock)
        {
            ResultPacket result = new ResultPacket { ServerTime = DateTime.UtcNow };
            try
            {
                result.ResultMessage = MessagePacket.PackMessage(dispatch(ProtobufUtility.Deserialize<RequestPacket>(body)));
                result.IsSuccess = true;
            }
            catch (RequestException e)
            {
                result.ErrorType = e.Error;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                result.ErrorType = RequestErrorType.UnknownError;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(m_settings.DataPath));
            File.WriteAllText(m_settings.DataPath, JsonSerializer.Serialize(m_state, s_json));
            return result;
        }
    }

    private ProtocolMessage dispatch(RequestPacket request)
    {
        MessagePacket message = request.RequestMessage ?? throw new RequestException(RequestErrorType.kInvalidRequest);
        T get<T>() => ProtobufUtility.Deserialize<T>(message.Payload);
        switch (message.MessageType)
        {
            case nameof(LoginRequest): return login(request.TrackingInfo);
            case nameof(ServerTimeRequest): return new ServerTimeReply { ServerTime = DateTime.UtcNow };
            case nameof(ServiceStatusRequest):
                return new ServiceStatusInfo
                {
                    MinClientVersion = m_settings.MinClientVersion,
                    AllowClientVersion = m_settings.AllowClientVersion,
                    NewClientVersion = m_settings.NewClientVersion,
                    MarketUrl = m_settings.MarketUrl,
                    State = m_settings.State,
                    Notice = m_settings.Notice,
                    Bundle = m_settings.BundleUrl,
                };
        }

        Account account = authenticate(request.AuthInfo);
        switch (message.MessageType)
        {
            case nameof(UserNicknameChangeRequest): return changeNickname(account, get<UserNicknameChangeRequest>().Nickname);
            case nameof(UserDataSaveRequest):
                account.UserData = get<UserDataSaveRequest>().EncodedData ?? string.Empty;
                return new EmptyReply();
            case nameof(UserDataLoadRequest): return new EncodedDataReply { EncodedData = account.UserData };
            case nameof(UserDataGenerateMoveKeyRequest): return generateMoveKey(get<UserDataGenerateMoveKeyRequest>().EncodedData);
            case nameof(UserDataLoadMoveKeyRequest):
                string moveKey = get<UserDataLoadMoveKeyRequest>().MoveKey ?? string.Empty;
                if (!m_state.MoveKeys.Remove(moveKey, out string movedData))
                {
                    throw new RequestException(RequestErrorType.InvalidRquestForLoadMoveKeyUserData);
                }
                return new EncodedDataReply { EncodedData = movedData };
            case nameof(UserPublicDataSaveRequest):
                UserPublicDataSaveRequest save = get<UserPublicDataSaveRequest>();
                account.PublicData[save.DataKey] = save.EncodedData ?? string.Empty;
                return new EmptyReply();
            case nameof(UserPublicDataLoadRequest):
                return new EncodedDataReply { EncodedData = account.PublicData.GetValueOrDefault(get<UserPublicDataLoadRequest>().DataKey, string.Empty) };
            case nameof(UserPublicDataRequest): return publicData(get<UserPublicDataRequest>());
            case nameof(CouponUseRequest): return useCoupon(account, get<CouponUseRequest>().CouponCode ?? string.Empty);
            case nameof(PostListRequest):
                PostListReply posts = new PostListReply();
                posts.PostList.AddRange(m_posts.Where(x => isOpenPost(account, x)));
                return posts;
            case nameof(PostReceiveRequest): return receivePosts(account, get<PostReceiveRequest>().PostIDs);
            case nameof(PurchaseReadyRequest): return readyPurchase(account, get<PurchaseReadyRequest>());
            case nameof(PurchaseValidationRequest): return validatePurchase(account, get<PurchaseValidationRequest>());
            case nameof(PurchaseLogRequest):
                PurchaseLogReply purchaseLog = new PurchaseLogReply();
                purchaseLog.PurchaseLogList.AddRange(account.Purchases.Select(x => new PurchaseLogInfo { ProductID = x.ProductID }));
                return purchaseLog;
            case nameof(LogCurrencyRequest):
                LogCurrencyRequest currency = get<LogCurrencyRequest>();
                return log(account, "currency", currency.CurrencyName, currency.Current.ToString(), currency.Delta.ToString(), currency.Description, currency.Option, currency.Extra);
            case nameof(LogCustomRequest): return log(account, "custom", get<LogCustomRequest>().Values.ToArray());
            case nameof(RankingSetScoreRequest):
                RankingSetScoreRequest score = get<RankingSetScoreRequest>();
                RankEntry scored = entry(score.RankingKey, account);
                scored.Score = score.Score;
                scored.Updated = DateTime.UtcNow;
                return new EmptyReply();
            case nameof(RankingMyRequest): return myRanking(ranked(ranking(get<RankingMyRequest>().RankingKey).Entries.Values), account);
            case nameof(RankingBeforeMyRequest): return myRanking(ranking(get<RankingBeforeMyRequest>().RankingKey).Previous, account);
            case nameof(RankingListRequest): return rankingList(get<RankingListRequest>());
            case nameof(RankingMatchDataSaveRequest):
                RankingMatchDataSaveRequest match = get<RankingMatchDataSaveRequest>();
                RankEntry matched = entry(match.RankingKey, account);
                matched.EncodedData = match.EncodedData ?? string.Empty;
                matched.Score = match.Score != 0 ? match.Score : matched.Score;
                matched.Updated = DateTime.UtcNow;
                return new EmptyReply();
            case nameof(RankingMatchSearchRequest): return searchMatch(account, get<RankingMatchSearchRequest>());
        }
        throw new RequestException(RequestErrorType.kInvalidRequest);
    }

    #region Session and user

    /// <summary>Finds or creates the account of the tracking device id and opens a new session.</summary>
    private LoginReply login(TrackingInfo tracking)
    {
        if (string.IsNullOrEmpty(tracking?.DeviceID))
        {
            throw new RequestException(RequestErrorType.kInvalidRequest);
        }
        Account account = m_state.Accounts.Values.FirstOrDefault(x => x.DeviceID == tracking.DeviceID);
        if (account == null)
        {
            account = new Account { UserID = Guid.NewGuid().ToString(), DeviceID = tracking.DeviceID };
            m_state.Accounts[account.UserID] = account;
        }
        if (account.Banned)
        {
            throw new RequestException(RequestErrorType.kUserBanned);
        }
        account.SessionKey = Guid.NewGuid().ToString("N");
        account.LastRequestNum = 0;
        return new LoginReply { UserID = account.UserID, SessionKey = account.SessionKey, Nickname = account.Nickname };
    }

    /// <summary>The session must be the account's last login and its request number must rise.</summary>
    private Account authenticate(AuthenticationInfo auth)
    {
        if (auth == null || auth.AuthType != AuthenticaionType.AuthWithSession)
        {
            throw new RequestException(RequestErrorType.kInvalidSession);
        }
        SessionAuthInfo session = ProtobufUtility.Deserialize<SessionAuthInfo>(auth.Payload);
        if (!m_state.Accounts.TryGetValue(session.UserID ?? string.Empty, out Account account) || account.SessionKey != session.SessionKey || session.RequestNum <= account.LastRequestNum)
        {
            throw new RequestException(RequestErrorType.kInvalidSession);
        }
        if (account.Banned)
        {
            throw new RequestException(RequestErrorType.kUserBanned);
        }
        account.LastRequestNum = session.RequestNum;
        return account;
    }

    private EmptyReply changeNickname(Account account, string nickname)
    {
        if (string.IsNullOrWhiteSpace(nickname))
        {
            throw new RequestException(RequestErrorType.kInvalidRequest);
        }
        if (m_state.Accounts.Values.Any(x => x != account && string.Equals(x.Nickname, nickname, StringComparison.OrdinalIgnoreCase)))
        {
            throw new RequestException(RequestErrorType.kNicknameAlreadyExisted);
        }
        account.Nickname = nickname;
        return new EmptyReply();
    }

    private UserDataGenerateMoveKeyReply generateMoveKey(string data)
    {
        const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        string key;
        do
        {
            key = new string(Enumerable.Range(0, 10).Select(x => letters[m_random.Next(letters.Length)]).ToArray());
        }
        while (m_state.MoveKeys.ContainsKey(key));
        m_state.MoveKeys[key] = data ?? string.Empty;
        return new UserDataGenerateMoveKeyReply { MoveKey = key };
    }

    private UserPublicDataReply publicData(UserPublicDataRequest request)
    {
        UserPublicDataReply reply = new UserPublicDataReply();
        foreach (string userId in request.UserIDs)
        {
            if (m_state.Accounts.TryGetValue(userId, out Account other) && other.PublicData.TryGetValue(request.DataKey, out string data))
            {
                reply.UserPublicDataList.Add(new UserPublicDataInfo { DataKey = request.DataKey, UserID = userId, EncodedData = data });
            }
        }
        return reply;
    }

    private EmptyReply log(Account account, string kind, params string[] values)
    {
        m_state.Logs.Add(new LogEntry { Time = DateTime.UtcNow, UserID = account.UserID, Kind = kind, Values = values.ToList() });
        return new EmptyReply();
    }

    #endregion

    #region Coupon and post

    /// <summary>A coupon gives its rewards once per user, and once per coupon group.</summary>
    private RewardResultInfo useCoupon(Account account, string code)
    {
        if (!m_coupons.TryGetValue(code.Trim(), out Coupon coupon))
        {
            throw new RequestException(RequestErrorType.kCouponNotExisted);
        }
        if (account.UsedCoupons.Contains(code.Trim(), StringComparer.OrdinalIgnoreCase))
        {
            throw new RequestException(RequestErrorType.kAlreadyReceivedCoupon);
        }
        if (!string.IsNullOrEmpty(coupon.Group) && account.UsedCoupons.Any(x => m_coupons.TryGetValue(x, out Coupon used) && used.Group == coupon.Group))
        {
            throw new RequestException(RequestErrorType.kCouponRewardAlreadyReceived);
        }
        if (coupon.ExpiredTime <= DateTime.UtcNow)
        {
            throw new RequestException(RequestErrorType.kCouponExpired);
        }
        account.UsedCoupons.Add(code.Trim());
        RewardResultInfo result = new RewardResultInfo();
        result.RewardList.AddRange(coupon.Rewards);
        return result;
    }

    private bool isOpenPost(Account account, PostInfo post)
    {
        return post.ExpiredTime > DateTime.UtcNow && !account.ReceivedPosts.Contains(post.PostID);
    }

    /// <summary>Receives all the asked posts or none.</summary>
    private PostReceiveReply receivePosts(Account account, List<long> postIds)
    {
        List<PostInfo> posts = postIds.Distinct().Select(id => m_posts.Find(x => x.PostID == id)).ToList();
        if (posts.Count == 0 || posts.Any(x => x == null || !isOpenPost(account, x)))
        {
            throw new RequestException(RequestErrorType.kPostNotExisted);
        }
        PostReceiveReply reply = new PostReceiveReply();
        foreach (PostInfo post in posts)
        {
            account.ReceivedPosts.Add(post.PostID);
            RewardResultInfo result = new RewardResultInfo();
            if (post.Reward != null)
            {
                result.RewardList.Add(post.Reward);
            }
            reply.RewardResultList.Add(result);
        }
        return reply;
    }

    #endregion

    #region Purchase

    private PurchaseReadyReply readyPurchase(Account account, PurchaseReadyRequest request)
    {
        string payload = Guid.NewGuid().ToString("N");
        m_state.PendingPurchases[payload] = new Purchase { UserID = account.UserID, ProductID = request.ProductID, DeveloperPayload = payload, Platform = request.Platform, Time = DateTime.UtcNow };
        return new PurchaseReadyReply { DeveloperPayload = payload };
    }

    /// <summary>
    /// Valid only for a payload this server issued to this user for this product (once), with a receipt (JSON)
    /// marked "Paid": true, which only the app store's test payment gives.
    /// </summary>
    private EmptyReply validatePurchase(Account account, PurchaseValidationRequest request)
    {
        if (!m_state.PendingPurchases.TryGetValue(request.DeveloperPayload ?? string.Empty, out Purchase purchase) || purchase.UserID != account.UserID || purchase.ProductID != request.ProductID)
        {
            throw new RequestException(RequestErrorType.kPurchaseInvalidPayload);
        }
        bool paid = false;
        try
        {
            JsonElement receipt = JsonDocument.Parse(request.Receipt ?? string.Empty).RootElement;
            paid = receipt.ValueKind == JsonValueKind.Object && receipt.TryGetProperty("Paid", out JsonElement flag) && flag.ValueKind == JsonValueKind.True;
        }
        catch (JsonException)
        {
        }
        if (!paid)
        {
            throw new RequestException(RequestErrorType.kPurchaseNotPaid);
        }
        m_state.PendingPurchases.Remove(purchase.DeveloperPayload);
        purchase.Region = request.Region;
        purchase.Time = DateTime.UtcNow;
        account.Purchases.Add(purchase);
        return new EmptyReply();
    }

    #endregion

    #region Ranking

    /// <summary>The start of the running period: the last reset at or before now.</summary>
    private DateTime periodStart(string key, DateTime now)
    {
        DateTime local = now.AddHours(m_rankingSettings.UtcOffsetHours);
        DateTime start = local.Date.AddHours(m_rankingSettings.ResetHour);
        if (start > local)
        {
            start = start.AddDays(-1);
        }
        while (m_rankingSettings.WeeklyKeys.Contains(key) && start.DayOfWeek != m_rankingSettings.WeeklyResetDay)
        {
            start = start.AddDays(-1);
        }
        return DateTime.SpecifyKind(start.AddHours(-m_rankingSettings.UtcOffsetHours), DateTimeKind.Utc);
    }

    /// <summary>The ranking of a key; when a reset has passed, the ended period becomes the snapshot (empty if it was not the one just before).</summary>
    private Ranking ranking(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            throw new RequestException(RequestErrorType.kInvalidRequest);
        }
        if (!m_state.Rankings.TryGetValue(key, out Ranking ranking))
        {
            m_state.Rankings[key] = ranking = new Ranking();
        }
        DateTime start = periodStart(key, DateTime.UtcNow);
        if (ranking.PeriodStart < start)
        {
            bool endedJustBefore = ranking.PeriodStart == periodStart(key, start.AddTicks(-1));
            ranking.Previous = endedJustBefore ? ranked(ranking.Entries.Values) : new List<RankEntry>();
            ranking.Entries.Clear();
            ranking.PeriodStart = start;
        }
        return ranking;
    }

    private RankEntry entry(string key, Account account)
    {
        Ranking ranking = this.ranking(key);
        if (!ranking.Entries.TryGetValue(account.UserID, out RankEntry entry))
        {
            ranking.Entries[account.UserID] = entry = new RankEntry { UserID = account.UserID };
        }
        return entry;
    }

    /// <summary>Highest score first; on equal scores the earlier one.</summary>
    private static List<RankEntry> ranked(IEnumerable<RankEntry> entries)
    {
        return entries.OrderByDescending(x => x.Score).ThenBy(x => x.Updated).ThenBy(x => x.UserID, StringComparer.Ordinal).ToList();
    }

    private static RankingListReply myRanking(List<RankEntry> ranked, Account account)
    {
        RankingListReply reply = new RankingListReply { TotalCount = ranked.Count };
        int index = ranked.FindIndex(x => x.UserID == account.UserID);
        if (index >= 0)
        {
            reply.Rankings.Add(new RankingInfo { UserID = account.UserID, Rank = index + 1, Score = ranked[index].Score });
        }
        return reply;
    }

    private RankingListReply rankingList(RankingListRequest request)
    {
        List<RankEntry> list = ranked(ranking(request.RankingKey).Entries.Values);
        RankingListReply reply = new RankingListReply { TotalCount = list.Count };
        for (int index = Math.Max(request.From, 1) - 1; index < list.Count && index < request.From - 1 + request.Count; index++)
        {
            reply.Rankings.Add(new RankingInfo { UserID = list[index].UserID, Rank = index + 1, Score = list[index].Score });
        }
        return reply;
    }

    /// <summary>Picks ResultCount others at random among those found; fewer than that is kNotEnoughSearchResults.</summary>
    private RankingMatchSearchReply searchMatch(Account account, RankingMatchSearchRequest request)
    {
        List<RankEntry> list = ranked(ranking(request.RankingKey).Entries.Values);
        List<int> found = new List<int>();
        double min = request.MinScore;
        double max = request.MaxScore;
        for (int search = 0; search < Math.Max(request.SearchCount, 1) && found.Count < request.ResultCount; search++, min -= request.RangeAdd, max += request.RangeAdd)
        {
            found = Enumerable.Range(0, list.Count).Where(i => list[i].UserID != account.UserID && list[i].EncodedData.Length > 0 && list[i].Score >= min && list[i].Score <= max).ToList();
        }
        if (found.Count < request.ResultCount)
        {
            throw new RequestException(RequestErrorType.kNotEnoughSearchResults);
        }
        RankingMatchSearchReply reply = new RankingMatchSearchReply();
        foreach (int i in found.OrderBy(x => m_random.Next()).Take(request.ResultCount))
        {
            reply.RankingMatchList.Add(new RankingMatchInfo { UserID = list[i].UserID, Rank = i + 1, Score = list[i].Score, EncodedData = list[i].EncodedData });
        }
        return reply;
    }

    #endregion
}
