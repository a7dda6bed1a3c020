/*
 * Handles a creature's dying state. Begin sends the died event and switches the creature to kDie.
 * Update runs only in normal dungeons while play is running. A creature that still reports IsDie
 * comes back only when CanRevive holds, with sound, an effect and heal text. One that is no longer
 * dead is healed quietly. Both paths go on to kAttack and refresh the party-died display.
 */
using PelbeLor.Library;

public class CharacterDyingProcessor : IStateProcessor {
	private Dungeon m_dungeon;
	private Creature m_parent = null;

	public CharacterDyingProcessor(Creature parent) {
		this.m_parent = parent;
	}

	public void Begin() {
		m_dungeon = DungeonManager.Instance.GetCurrentDungeon();

		m_parent.SendDiedEvent();
		m_parent.ChangeState(CreatureState.kDie, false);
	}

	public void Update(float dt) {
		// In any other dungeon type Update does nothing, so the creature stays in this state.
		if (m_dungeon.GetDungeonType() != DungeonType.kNormal) return;

		if (m_dungeon.GetState() == DungeonState.kPlay) {

			if (m_parent.IsDie()) {
				if(m_parent.CanRevive() == true) {
					
					SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.fx_active_shieldBreak));

					if (m_parent != null && m_parent.GetRenderer () != null) {
						EffectFunc reviveEffect = EffectManager.Instance.GetEffect (EffectType.ef_resurrection);
						reviveEffect.transform.position = m_parent.GetRenderer ().GetPosition ();
					}

					m_parent.AttachSymbolMarkUI();


					// Heals by the full MaxHp, and the amount Recover returns is what the green
					// text shows.
					BigInteger recoverValue = m_parent.Recover(m_parent.Stat.MaxHp);

					(UIManager.Instance.GetUI(UIType.kGame) as UIGame).DrawDamageText(m_parent.GetRenderer().GetObject(), "<color=#27FF44FF>" + CommonLogic.ConvertScalingNumber(recoverValue) + "</color>");
					m_parent.ChangeState(CreatureState.kAttack, false);
					updateCurrentPartyMemberDiedCreature();
				}
				
			} else {
				// Reached when IsDie is already false: the same full heal and return to attacking,
				// but with no sound, effect or text.
				m_parent.AttachSymbolMarkUI();

				BigInteger recoverValue = m_parent.Recover(m_parent.Stat.MaxHp);
				m_parent.ChangeState(CreatureState.kAttack, false);
				updateCurrentPartyMemberDiedCreature();
			}
		}
	}
	/// <summary>
	/// Nothing is drawn when the game UI is missing or is not a UIGame.
	/// </summary>
	private void updateCurrentPartyMemberDiedCreature() {
		UIGame gameui = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
		if(null != gameui){
			gameui.DrawCurrentPartyMemeberDiedCreature();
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
