using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;
using SPASUnity;

/// <summary>
/// 서버 시간에 맞춘 UTC 시간과 일/주/월 리셋 시간, 게임 속도(Time.timeScale)를 관리한다.
/// 게임 속도 패시브(kGameSpeed_Fix, kGameSpeed_Add)의 대상이다.
/// </summary>
public class ClientTimeManager : TMonoSingleton<ClientTimeManager>, IPassiveTarget
{
    public enum ServerCheckResultType
    {
        Success,
        Network,
        TimeDifference,
    }

    /// <summary>
    /// 게임 속도가 바뀌었을 때 (바뀐 Time.timeScale)
    /// </summary>
    public static event Action<float> TimeScaleChanged;

    private const float m_kDefaultTimeScale = 1f;
    private const int m_kFastFrameRate = 60;

    // 서버 시간 - 기기 UTC 시간
    private TimeSpan m_serverTimeOffset;
    // 마지막으로 확인한 시간. 서버 시간이 이보다 이르면 기기 시간이 조작된 것.
    private DateTime m_beforeUtcTime;

    private List<Passive> m_appliedPassives;
    private float m_timeScale;
    private bool m_isForcedTimeScale;
    private float m_forcedTimeScale;

    public override void Initialize()
    {
        m_serverTimeOffset = TimeSpan.Zero;
        m_beforeUtcTime = DateTime.MinValue;
        m_appliedPassives = new List<Passive>();
        m_timeScale = m_kDefaultTimeScale;
        m_isForcedTimeScale = false;
    }

    #region time

    public DateTime UtcTime
    {
        get { return DateTime.UtcNow + m_serverTimeOffset; }
    }

    /// <summary>
    /// 일일 리셋 시각(자정)이 UTC 에서 몇 시간 떨어진 시간대의 자정인지
    /// </summary>
    public int ResetTimeUTCParallaxHours
    {
        get { return 0; }
    }

    public DateTime TodayResetTime
    {
        get { return TimeUtility.CalculateLastHourResetTime(UtcTime, 0, ResetTimeUTCParallaxHours); }
    }

    public DateTime CurrentMonthResetTime
    {
        get { return TimeUtility.CalculateLastMonthDayResetTime(UtcTime.AddHours(ResetTimeUTCParallaxHours), 1).AddHours(-ResetTimeUTCParallaxHours); }
    }

    /// <summary>
    /// 주간(스테이지) 랭킹이 마지막으로 리셋된 시간. 리셋 요일은 global_value 의 reset_day_rank_stage (0 = 일요일).
    /// </summary>
    public DateTime BeforeWeeklyRankingResetTime
    {
        get
        {
            int resetDay = (int)TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.reset_day_rank_stage;
            return TimeUtility.CalculateLastWeeklyResetTime(UtcTime, resetDay, 0, ResetTimeUTCParallaxHours);
        }
    }

    /// <summary>
    /// 랭킹이 마지막으로 리셋된 시간. 스테이지 랭킹은 주간, 몬스터 어택과 펫 대전 랭킹은 일간.
    /// </summary>
    public DateTime GetBeforeRankingResetTime(ContentsType type)
    {
        if (type == ContentsType.kStage)
        {
            return BeforeWeeklyRankingResetTime;
        }
        return TodayResetTime;
    }

    public DayOfWeek GetCurrentDayOfWeek()
    {
        return UtcTime.AddHours(ResetTimeUTCParallaxHours).DayOfWeek;
    }

    /// <summary>
    /// 지금 시간을 마지막으로 확인한 시간으로 기록한다.
    /// </summary>
    public void UpdateBeforeUtcTime()
    {
        m_beforeUtcTime = UtcTime;
    }

    /// <summary>
    /// 서버 시간을 받아 시간을 맞춘다. 받지 못하면 Network, 서버 시간이 마지막으로 확인한 시간보다 이르면 TimeDifference.
    /// </summary>
    public IEnumerator CheckServerTime(Action<ServerCheckResultType> result)
    {
        bool isDone = false;
        ServerCheckResultType checkResult = ServerCheckResultType.Network;

        SPASUnityManager.Instance.ServerTime(
            (DateTime serverTime) =>
            {
                DateTime serverUtcTime = serverTime.Kind == DateTimeKind.Local ? serverTime.ToUniversalTime() : DateTime.SpecifyKind(serverTime, DateTimeKind.Utc);
                if (serverUtcTime < m_beforeUtcTime)
                {
                    checkResult = ServerCheckResultType.TimeDifference;
                }
                else
                {
                    m_serverTimeOffset = serverUtcTime - DateTime.UtcNow;
                    UpdateBeforeUtcTime();
                    checkResult = ServerCheckResultType.Success;
                }
                isDone = true;
            },
            (SPASProtocol.RequestErrorType error) =>
            {
                checkResult = ServerCheckResultType.Network;
                isDone = true;
            });

        while (!isDone)
        {
            yield return null;
        }

        result(checkResult);
    }

    #endregion

    #region time scale

    /// <summary>
    /// 게임 속도 패시브가 적용된 기본 게임 속도
    /// </summary>
    public float TimeScale
    {
        get { return m_timeScale; }
    }

    /// <summary>
    /// 피버처럼 잠시 게임 속도를 강제로 정한다. isForce 가 false 면 기본 게임 속도로 되돌린다.
    /// </summary>
    public void ForceTimeScaleSetting(bool isForce, float timeScale)
    {
        m_isForcedTimeScale = isForce;
        m_forcedTimeScale = timeScale;
        applyTimeScale();
    }

    /// <summary>
    /// 게임 속도 패시브를 모두 내리고 기본 속도로 돌린다. (씬 전환)
    /// </summary>
    public void SetDefaultTimeScale()
    {
        m_appliedPassives.Clear();
        m_timeScale = m_kDefaultTimeScale;
        applyTimeScale();
    }

    /// <summary>
    /// 게임이 빨라지면 프레임도 올린다.
    /// </summary>
    public void UpdateFrameTarget()
    {
        Application.targetFrameRate = Time.timeScale > m_kDefaultTimeScale ? m_kFastFrameRate : ApplicationMain.TargetFrameRate;
    }

    private void applyTimeScale()
    {
        Time.timeScale = m_isForcedTimeScale ? m_forcedTimeScale : m_timeScale;
        UpdateFrameTarget();

        if (null != TimeScaleChanged)
        {
            TimeScaleChanged(Time.timeScale);
        }
    }

    // 고정 속도(kGameSpeed_Fix) 중 가장 빠른 것에 추가 속도(kGameSpeed_Add)를 더한다. option 은 % 단위.
    private void updateTimeScale()
    {
        double fixRate = 0.0;
        double addRate = 0.0;
        for (int i = 0; i < m_appliedPassives.Count; i++)
        {
            Passive passive = m_appliedPassives[i];
            if (passive.targetType == PassiveTargetType.kGameSpeed_Fix)
            {
                fixRate = Math.Max(fixRate, passive.option * 0.01);
            }
            else if (passive.targetType == PassiveTargetType.kGameSpeed_Add)
            {
                addRate += passive.option * 0.01;
            }
        }
        m_timeScale = (float)((fixRate > 0.0 ? fixRate : m_kDefaultTimeScale) + addRate);
        applyTimeScale();
    }

    #endregion

    #region IPassiveTarget

    public bool ToTarget(Passive passive)
    {
        if (m_appliedPassives.Contains(passive))
        {
            return false;
        }
        m_appliedPassives.Add(passive);
        updateTimeScale();
        return true;
    }

    public bool EndPassive(Passive passive)
    {
        if (!m_appliedPassives.Remove(passive))
        {
            return false;
        }
        updateTimeScale();
        return true;
    }

    public bool IsApplied(Passive passive)
    {
        return m_appliedPassives.Contains(passive);
    }

    #endregion
}
