/*
 * Abstract base for every combatant, holding its stats, renderer, state controller, attached UI
 * and visual effects, and exposing events for death, revival, disposal, damage and attacks.
 * Subclasses supply identity, revive data and initializeProperty. The constructor calls
 * initializeProperty before checking the revive time, so stats exist before ForceDie writes to
 * them. Passives arrive through the subclass ToTarget and EndPassive, which call
 * addPassiveStatBuff and removePassiveStatBuff to change stat buffs and share reference-counted
 * persistent effects. One-shot effects sit in a list until their animation ends. HP changes go
 * through Recover and DecreaseHp, which clamp to 0..MaxHp and move the state controller toward
 * dying.
 */
using System.Collections.Generic;
using System;
using PelbeLor.Library;
using UnityEngine;

public abstract class Creature : IStatable<CreatureState>, IDisposable, IPassiveTarget, IReviveableCreature
{
    public Action<Creature> Died;
    public Action<BigInteger> Revived;
    public Action Disposed;
    public Action<BigInteger> GetDamaged;
    public Action<BigInteger> Attacked;

    protected bool m_isEnemy = false;
	public UIHealthSlider healthSlider;
	public UISymbol symbolMarkUI;
	protected CreatureStat m_stat;
	public int GetSymbol() { return m_symbol; }
	protected int m_symbol;

    /// <summary>
    /// Passives currently applied to this creature; IsApplied checks membership here.
    /// </summary>
    protected List<Passive> bob = new List<Passive>();
    /// <summary>
    /// Persistent effects keyed by effect type, each with a count of the passives using it, so
    /// several passives share one effect instance.
    /// </summary>
    protected Dictionary<EffectType, EffectFuncData> m_appliedEffects = new Dictionary<EffectType, EffectFuncData>();
    /// <summary>
    /// One-shot secondary effects still playing; each removes itself when its animation finishes.
    /// </summary>
    protected List<EffectFunc> m_appliedEffect2List = new List<EffectFunc>();

	public CreatureStat Stat
	{
		get { return m_stat; }
	}

	protected CreatureInfo m_creatureInfo;
	public CreatureInfo GetInfo()
	{
		return m_creatureInfo;
	}

	protected CreatureRenderer m_renderer;
	protected TStateController<CreatureState> m_stateController;


	/// <summary>
	/// A creature whose revive time is still in the future starts dead in kDie, without going
	/// through kDying.
	/// </summary>
	public Creature(CreatureRenderer renderer, CreatureInfo info)
	{
		m_creatureInfo = info;
		m_renderer = renderer;

		m_stateController = new TStateController<CreatureState>();

		m_isDisposed = false;
		initializeProperty();
		if (GetReviveTime() > TMonoSingleton<ClientTimeManager>.Instance.UtcTime)
			ForceDie();
	}

	public abstract bool CanRevive();
	public abstract DateTime GetReviveTime();
	public abstract CreatureType GetCreatureType();
	public abstract UInt64 GetCreatureInstanceId();
	public abstract CostType GetCostType();
	public abstract BigInteger GetCost();
	public abstract void ResetReviveTime();

	private CreatureGroup m_group;
	/// <summary>
	/// Set when Dispose finishes, so later calls return at once.
	/// </summary>
	public bool m_isDisposed;
	/// <summary>
	/// Releases the state controller, renderer, health slider, symbol mark, persistent and one-shot
	/// effects, and the dungeon buff effect, then raises Disposed.
	/// </summary>
	public virtual void Dispose()
	{
		if (m_isDisposed)
			return;

		m_stateController.Dispose();
		m_renderer.Dispose();
		if (null != healthSlider)
		{
			healthSlider.Remove();
			healthSlider = null;
		}
		if (null != symbolMarkUI)
		{
			symbolMarkUI.Remove();
			symbolMarkUI = null;
		}

		foreach (var effectFuncData in m_appliedEffects.Values)
		{
			if (null != effectFuncData.effect)
			{
				effectFuncData.effect.OffAndSetParent();
			}
		}

        for (int i = 0; i < m_appliedEffect2List.Count; i++)
        {
            if (null != m_appliedEffect2List[i])
        	{
                m_appliedEffect2List[i].OffAndSetParent();
            }
        }

        m_isDisposed = true;
		// Disposed is raised only after m_isDisposed is set, so handlers see the creature as
		// already disposed.
		if (null != Disposed)
			Disposed();

		if (null != m_dungeonTimeBuffEffect)
		{
			m_dungeonTimeBuffEffect.OffAndSetParent();
			m_dungeonTimeBuffEffect = null;
		}
	}

    protected EffectFunc m_dungeonTimeBuffEffect;

	public bool IsApplied(Passive passive)
	{
		return bob.Contains(passive);
	}

	public bool IsEnemy()
	{
		return m_isEnemy;
	}

	public void IsEnemy(bool isEnemy)
	{
		m_isEnemy = isEnemy;
	}

	/// <summary>
	/// Caps healing at MaxHp and returns the amount actually restored. With MaxHp 100, CurrentHp 90
	/// and amount 25, HP becomes 100 and the method returns 10.
	/// </summary>
	public BigInteger Recover(BigInteger amount)
	{
		if (m_stat.CurrentHp + amount > m_stat.MaxHp)
		{
			amount = m_stat.MaxHp - m_stat.CurrentHp;
			m_stat.CurrentHp = m_stat.MaxHp;
		}
		else
			m_stat.CurrentHp += amount;
		SendHPChangedEvent();
		return amount;
	}

	public void SendHPChangedEvent()
	{
		if (null != healthSlider)
			healthSlider.HpChanged(m_stat.CurrentHp);
	}
	public void RemoveHealthSlider()
	{
		if (null != healthSlider)
		{
			healthSlider.Remove();
			healthSlider = null;
		}
	}
	public void RemoveSymbolMarkUI()
	{
		if (null != symbolMarkUI)
		{
			symbolMarkUI.Remove();
			symbolMarkUI = null;
		}
	}

	/// <summary>
	/// Does nothing if a visible symbol mark already points at this creature; otherwise it takes a
	/// symbol widget from the game UI and binds it here.
	/// </summary>
	public void AttachSymbolMarkUI()
	{
		if (symbolMarkUI != null && symbolMarkUI.GetCreature() == this && symbolMarkUI.gameObject.activeSelf)
			return;

		UISymbol symbol = (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).GetSymbol();
		symbol.SetCreature(this);
		symbolMarkUI = symbol;
	}

	public virtual void SendDiedEvent()
	{
		if (null != Died)
			Died(this);
	}

	public virtual void SendRevivedEvent(BigInteger health)
	{
		if (null != Revived)
			Revived(health);
	}

	//attackTiming 공격 타이밍 시간 이후 몬스터 사망 연출
	public void DecreaseHp(BigInteger amount, double attackTiming)
	{
        // The new HP is clamped to 0..MaxHp, so a negative amount raises HP but never past MaxHp.
        // The switch to kDying waits attackTiming seconds so the death plays after the attack.
        BigInteger remainHp = m_stat.CurrentHp - amount;

		if (remainHp > m_stat.MaxHp)
			remainHp = m_stat.MaxHp;
		else if (remainHp < 0)
			remainHp = 0;

		m_stat.CurrentHp = remainHp;
		SendHPChangedEvent();

		if (checkIsDied())
		{
			UpdateTimer attackTimer = new UpdateTimer();
			attackTimer.Start(attackTiming, () =>
			{
				// Checks again when the timer fires, because HP may have been restored meanwhile,
				// or dying may already have started.
				if (checkIsDied() && m_stateController.CurrentState != CreatureState.kDying)
				{
					m_stateController.ChangeState(CreatureState.kDying);
				}
			});
		}
	}

	/// <summary>
	/// Same clamping as the timed overload, but the creature enters kDying at once.
	/// </summary>
	public void DecreaseHp(BigInteger amount)
	{
        BigInteger remainHp = m_stat.CurrentHp - amount;

		if (remainHp > m_stat.MaxHp)
			remainHp = m_stat.MaxHp;
		else if (remainHp < 0)
			remainHp = 0;

		m_stat.CurrentHp = remainHp;

		SendHPChangedEvent();

		if (1 > m_stat.CurrentHp && checkIsDied())
		{
            m_stat.CurrentHp = 0;
            m_stateController.ChangeState(CreatureState.kDying);
		}
	}

	/// <summary>
	/// Goes straight to kDie, skipping the kDying state, and does nothing to the state if the
	/// creature is already in kDie.
	/// </summary>
	public void ForceDie()
	{
		m_stat.CurrentHp = 0;
		if (m_stateController.CurrentState != CreatureState.kDie)
			m_stateController.ChangeState(CreatureState.kDie);
	}

	public virtual void PlayGetDamagedAction()
	{
	}

	protected virtual int getReviveCooltime()
	{
		return 0;
	}

	protected abstract void initializeProperty();

	/// <summary>
	/// A creature counts as dead when CurrentHp is below 1.
	/// </summary>
	private bool checkIsDied()
	{
		return 1 > m_stat.CurrentHp;
	}

	public bool IsDie()
	{
		return checkIsDied();
	}

	public CreatureRenderer GetRenderer()
	{
		return m_renderer;
	}

	public TStateController<CreatureState> GetStateController()
	{
		return m_stateController;
	}

	public CreatureState GetState()
	{
		return m_stateController.CurrentState;
	}

	public IStateProcessor ChangeState(CreatureState state, bool isForce = false)
	{
		return m_stateController.ChangeState(state, isForce);
	}


    public void SetGroup(CreatureGroup group)
    {
        this.m_group = group;
    }

    public abstract bool ToTarget(Passive passive);
    public abstract bool EndPassive(Passive passive);
	/// <summary>
	/// The persistent effect is reference-counted per effect type, and the secondary effect plays
	/// once. When decreaseType is true the stat change is reversed, so the passive lowers the stat;
	/// removePassiveStatBuff must then be called with the same flag to undo it.
	/// </summary>
	protected void addPassiveStatBuff(Passive passive, CreatureStatType type, bool decreaseType = false)
	{
		if (passive.data.effect != 0)
		{
			var effectType = (EffectType) passive.data.effect;

			//이펙트가 이미 붙어있으면
			if (m_appliedEffects.ContainsKey(effectType))
			{
				// EffectFuncData is a struct, so the incremented copy must be written back into
				// the dictionary or the count would be lost.
				EffectFuncData funcData = m_appliedEffects[effectType];
				funcData.IncreaseReferenceCount();
				m_appliedEffects[effectType] = funcData;
			}
			else
			{
				EffectFunc effectFunc = TMonoSingleton<EffectManager>.Instance.GetEffect(effectType);
				if (null != effectFunc)
				{
					effectFunc.transform.SetParent(GetRenderer().GetTransform());
					effectFunc.transform.localPosition = Vector3.zero;
				}

				// The entry is stored even when GetEffect returned null, so the counts still match
				// the removals; removal checks the effect for null.
				EffectFuncData funcData;
				funcData.effect = effectFunc;
				funcData.referenceCount = 1;
				m_appliedEffects.Add(effectType, funcData);
			}
		}

		if (passive.data.effect2 != 0)
		{
			var effectType = (EffectType) passive.data.effect2;

			EffectFunc effectFunc = TMonoSingleton<EffectManager>.Instance.GetEffect(effectType);
			if (null != effectFunc)
			{
				effectFunc.transform.SetParent(GetRenderer().GetTransform());
				effectFunc.transform.localPosition = Vector3.zero;
				m_appliedEffect2List.Add(effectFunc);
				effectFunc.SetAnimationDoneEvent(() => { m_appliedEffect2List.Remove(effectFunc); });
				effectFunc.Play();
			}
		}

		if (decreaseType)
		{
			removePassiveStatBuffValue(passive, type);
		}
		else
		{
			addPassiveStatBuffValue(passive, type);
		}
	}
	/// <summary>
	/// For kAddValue, the option is a whole-number buff; critical chance is first scaled by 100, so
	/// 0.5 becomes 50. For kAddRateValue, the option is divided by 100, so 20 becomes 0.2, except
	/// critical chance, which is passed through unchanged. Other option types change nothing.
	/// </summary>
	private void addPassiveStatBuffValue(Passive passive, CreatureStatType type)
	{
		double option = passive.option;
		if (passive.optionType == PassiveOptionType.kAddValue)
		{
			if (type == CreatureStatType.CriticalChance)
			{
				Stat.AddBuff(type, new BigInteger((option*100).ToString("0")));
			}
			else
			{
				Stat.AddBuff(type, new BigInteger(option.ToString("0")));
			}
		}
		else if (passive.optionType == PassiveOptionType.kAddRateValue)
		{
			if (type == CreatureStatType.CriticalChance)
			{
				Stat.AddBuff(type, option);
			}
			else
			{
				Stat.AddBuff(type, option*0.01);
			}
		}
	}

	protected void removePassiveStatBuff(Passive passive, CreatureStatType type, bool decreaseType = false)
	{
		if (passive.data.effect != 0)
		{
			var effectType = (EffectType) passive.data.effect;

			if (m_appliedEffects.ContainsKey(effectType))
			{
				EffectFuncData funcData = m_appliedEffects[effectType];
				// While other passives still use the effect, only the count drops; the last user
				// turns the effect off and removes its entry.
				if (funcData.referenceCount > 1)
				{
					EffectFuncData data = m_appliedEffects[effectType];
					data.DecreaseReferenceCount();
					m_appliedEffects[effectType] = data;
				}
				else
				{
					if (null != m_appliedEffects[effectType].effect)
						m_appliedEffects[effectType].effect.OffAndSetParent();
					m_appliedEffects.Remove(effectType);
				}
			}
		}

		if (decreaseType)
		{
			addPassiveStatBuffValue(passive, type);
		}
		else
		{
			removePassiveStatBuffValue(passive, type);
		}
	}

	/// <summary>
	/// Uses exactly the same conversions as addPassiveStatBuffValue, so removing a buff cancels the
	/// value that was added.
	/// </summary>
	protected void removePassiveStatBuffValue(Passive passive, CreatureStatType type)
	{
		double option = passive.option;
		if (passive.optionType == PassiveOptionType.kAddValue)
		{
			if (type == CreatureStatType.CriticalChance)
			{
				Stat.RemoveBuff(type, new BigInteger((option*100).ToString("0")));
			}
			else
			{
				Stat.RemoveBuff(type, new BigInteger(option.ToString("0")));
			}
		}
		else if (passive.optionType == PassiveOptionType.kAddRateValue)
		{
			if (type == CreatureStatType.CriticalChance)
			{
				Stat.RemoveBuff(type, option);
			}
			else
			{
				Stat.RemoveBuff(type, option * 0.01);
			}
		}
	}

    public bool IsBuffEffectPlaying()
    {
        return null != m_dungeonTimeBuffEffect;
    }

    /// <summary>
    /// Only a living creature gets the buff effect, and any effect already showing is turned off
    /// first. If the renderer has no root object, the old effect is turned off but no new one is
    /// attached.
    /// </summary>
    public void PlayDungeonTimeBuffEffect()
    {
        if (!IsDie())
        {
            if (null != m_dungeonTimeBuffEffect)
            {
                m_dungeonTimeBuffEffect.OffAndSetParent();
            }

            if (null != GetRenderer().GetRootObject())
            {
                m_dungeonTimeBuffEffect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.AttackBuff_effect);
                if (null != m_dungeonTimeBuffEffect)
                {
                    m_dungeonTimeBuffEffect.transform.SetParent(GetRenderer().GetTransform());
                    m_dungeonTimeBuffEffect.transform.localPosition = Vector3.zero;
                }
            }
        }
    }

    public void ResetDungeonTimeBuffEffect()
    {
        if (null != m_dungeonTimeBuffEffect)
        {
            m_dungeonTimeBuffEffect.OffAndSetParent();
            m_dungeonTimeBuffEffect = null;
        }
    }

    public abstract PlayerType GetPlayerType();

	/// <summary>
	/// A value type, so callers must store the modified copy back into m_appliedEffects after
	/// changing the count.
	/// </summary>
	protected struct EffectFuncData
	{
		public EffectFunc effect;
		public int referenceCount;

		public void IncreaseReferenceCount()
		{
			referenceCount++;
		}

		public void DecreaseReferenceCount()
		{
			referenceCount--;
		}
	}
}
