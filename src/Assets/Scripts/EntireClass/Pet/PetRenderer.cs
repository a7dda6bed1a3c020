/*
 * Renders pets. It looks up the pet table row for the id and loads the prefab named by its texture
 * from Creature/Enemy at (-5000, -5000, 0). Animation types map to the same clip names the monster
 * renderer uses.
 */
using PelbeLor.Library;
using UnityEngine;

/// <summary>
/// 펫 렌더러.
/// </summary>
public class PetRenderer : CreatureRenderer
{
    private Vector3 m_initailizeStartPosition = new Vector3(-5000.0f, -5000.0f, 0.0f);

    public PetRenderer(int id) : base(id)
    {
        var petData = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[id];

        loadPrefabObject(string.Format("Creature/Enemy/{0}", petData.texture), Vector3.one,
            m_initailizeStartPosition);
    }

    /// <summary>
    /// 애니메이션 초기화.
    /// </summary>
    protected override void initializeAnimation()
    {
        m_animations.Add(CreatureAnimationType.kIdle, "kIdle");
        m_animations.Add(CreatureAnimationType.kAttack, "kAttack1");
        // Critical reuses the attack clip.
        m_animations.Add(CreatureAnimationType.kCritical, "kAttack1");
        m_animations.Add(CreatureAnimationType.kDie, "kDie");
        m_animations.Add(CreatureAnimationType.kRun, "kRun");
    }
}
