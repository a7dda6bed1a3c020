/*
 * Handles a creature's death. Begin plays the die animation at DieAnimationSpeed, removes the
 * symbol mark and starts a timer for the scaled length. When the timer ends it disposes the
 * creature, sends the died event and removes the health slider, unless the creature was revived
 * first. While play runs, Update checks CanRevive on each tick. The first success flags the
 * revive, heals to full, shows the effect and text, and returns the creature to kAttack.
 */
using PelbeLor.Library;

public class CreatureDieProcessor : IStateProcessor {
	private Dungeon m_dungeon;
	private Creature m_parent = null;
	private UpdateTimer m_updateTimer;

	private bool m_isRevived;

	public CreatureDieProcessor(Creature parent) {
		m_parent = parent;
		m_updateTimer = new UpdateTimer ();
	}

	public void Begin() {
		m_dungeon = DungeonManager.Instance.GetCurrentDungeon ();
		// The length is divided by the playback speed, so at speed 2 a 1.0 s clip gives a 0.5 s
		// timer.
		float length = m_parent.GetRenderer ().GetLenth (CreatureAnimationType.kDie) / GameConstant.DieAnimationSpeed;
		m_parent.GetRenderer ().Play (CreatureAnimationType.kDie, true, GameConstant.DieAnimationSpeed);
		// A timer still running from an earlier Begin is ended before m_isRevived is cleared and
		// the new timer starts.
		if (m_updateTimer.IsRun) {
			m_updateTimer.ForceFinish ();
		}
		m_isRevived = false;
		m_parent.RemoveSymbolMarkUI ();
		m_updateTimer.Start (length, delegate {
			if (m_parent != null && !m_isRevived) {
				m_parent.Dispose ();
				m_parent.SendDiedEvent ();
				m_parent.RemoveHealthSlider ();
			}
		});
        m_parent.ResetDungeonTimeBuffEffect();
	}

	public void Update(float dt) {

		// Once revived, later ticks return at once, so the revive happens only once for each
		// Begin.
		if (m_isRevived)
			return;

		if (m_parent.CanRevive() == true && m_dungeon.GetState () == DungeonState.kPlay) {

			m_isRevived = true;
			SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.fx_active_shieldBreak));
			if (m_parent != null && m_parent.GetRenderer () != null) {
				EffectFunc reviveEffect = EffectManager.Instance.GetEffect (EffectType.ef_resurrection);
				reviveEffect.transform.position = m_parent.GetRenderer ().GetPosition ();
			}

			m_parent.AttachSymbolMarkUI();

			BigInteger recoverValue = m_parent.Recover(m_parent.Stat.MaxHp);
			(UIManager.Instance.GetUI(UIType.kGame) as UIGame).DrawDamageText(m_parent.GetRenderer().GetObject(), "<color=#27FF44FF>" + CommonLogic.ConvertScalingNumber(recoverValue) + "</color>");
			m_parent.ChangeState(CreatureState.kAttack, false);
		}
	}

	public void End() {
	}

	public bool IsInterruptable() {
		return true;
	}

	public void Pause(float time) {
	}
}
