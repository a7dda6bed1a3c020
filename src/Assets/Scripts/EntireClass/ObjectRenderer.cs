/*
 * Renders the battle object. It always loads the Egg prefab from Creature/Object at (-5000, -5000,
 * 0) and keeps a scale of 1 with the same y rotation and z flip as the monster renderer. Only the
 * idle, damaged and die animations are mapped.
 */
using PelbeLor.Library;
using UnityEngine;

public class ObjectRenderer : CreatureRenderer
{
    private Vector3 m_initailizeStartPosition = new Vector3(-5000.0f, -5000.0f, 0.0f);

    public ObjectRenderer(int id) : base(id)
    {
        loadPrefabObject(string.Format("Creature/Object/{0}", "Egg"), Vector3.one,
            m_initailizeStartPosition);
        setDefaultScale(false, 1.0f);
    }

    private void setDefaultScale(bool reverse, float scale)
    {
        var localScale = GetTransform().localScale;
        localScale.x = scale;
        localScale.y = scale;

        if (reverse == false)
        {
            var localRotation = GetTransform().localEulerAngles;
            localRotation.y = -180f;
            GetTransform().localEulerAngles = localRotation;

            localScale.z *= -1;
        }

        GetTransform().localScale = localScale;
    }

    /// <summary>
    /// Other animation types get no entry here, so this renderer has only these three clips.
    /// </summary>
    protected override void initializeAnimation()
    {
        m_animations.Add(CreatureAnimationType.kIdle, "Egg_Idle");
        m_animations.Add(CreatureAnimationType.kGetDamaged, "Egg_Damage");
        m_animations.Add(CreatureAnimationType.kDie, "Egg_Die");
    }
}
