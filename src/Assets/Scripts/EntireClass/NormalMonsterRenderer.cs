/*
 * Renders ordinary monsters. It loads the prefab named by the monster table's texture from
 * Creature/Enemy, places it at (-5000, -5000, 0), scales it from motion_scale and maps animation
 * types to clip names.
 */
using PelbeLor.Library;
using UnityEngine;

public class NormalMonsterRenderer : CreatureRenderer
{
    private Vector3 m_initailizeStartPosition = new Vector3(-5000.0f, -5000.0f, 0.0f);

    public NormalMonsterRenderer(int id) : base(id)
    {
        var monsterData = TMonoSingleton<LogicDataManager>.Instance.MonsterDataStorage.MonsterDataDict[id];

        loadPrefabObject(string.Format("Creature/Enemy/{0}", monsterData.texture), Vector3.one,
            m_initailizeStartPosition);

        // motion_scale is a percentage: a value of 80 gives a scale of 0.8 on x and y.
        setDefaultScale(false, monsterData.motion_scale * 0.01f);
    }

    private void setDefaultScale(bool reverse, float scale)
    {
        var localScale = GetTransform().localScale;
        localScale.x = scale;
        localScale.y = scale;

        // When not reversed, the model is turned to -180 degrees about y and its z scale is
        // negated.
        if (reverse == false)
        {
            var localRotation = GetTransform().localEulerAngles;
            localRotation.y = -180f;
            GetTransform().localEulerAngles = localRotation;

            localScale.z *= -1;
        }

        GetTransform().localScale = localScale;
    }

    protected override void initializeAnimation()
    {
        m_animations.Add(CreatureAnimationType.kIdle, "kIdle");
        m_animations.Add(CreatureAnimationType.kAttack, "kAttack1");
        // Critical hits reuse the normal attack clip.
        m_animations.Add(CreatureAnimationType.kCritical, "kAttack1");
        m_animations.Add(CreatureAnimationType.kDie, "kDie");
        m_animations.Add(CreatureAnimationType.kRun, "kRun");
    }
}
