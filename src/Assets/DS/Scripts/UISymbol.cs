/*
 * A marker image that follows one creature's UI anchor and shows that creature's symbol.
 * SetCreature activates it and binds it to the creature. Remove clears it and hides it so it can
 * be reused. CheckMySymbol matches creatures by reference.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class UISymbol : MonoBehaviour
{
    [SerializeField]
    UIFollowObject m_followObject;

    [SerializeField]
    List<Sprite> m_spriteListSymbol;

    [SerializeField]
    Image m_imageSymbol;

    Creature m_parent;

    public Creature GetCreature()
	{
		return m_parent;
	}

    public void Initialize()
    {

    }

    public bool CheckMySymbol(Creature creature)
    {
        return (m_parent == creature);
    }

    public void Remove()
    {
        m_parent = null;
        gameObject.SetActive(false);
    }

    public void SetCreature(Creature creature)
    {
        gameObject.SetActive(true);
        m_parent = creature;
        m_followObject.SetTarget(m_parent.GetRenderer().Dummy_UI.gameObject, Vector3.zero, true);

        // The symbol value minus one indexes the sprite list, so symbol 1 uses element 0. A value
        // of 0, or one past the end of the list, hides the image.
        int index = (int)creature.GetSymbol()-1;
        if(index >= 0 && index < m_spriteListSymbol.Count)
        {
            CommonLogic.EnableSprite(m_imageSymbol, m_spriteListSymbol[index]);
        }
        else
        {
            CommonLogic.DisableSprite(m_imageSymbol);
        }
    }
}
