/*
 * Singleton that stores the normal dungeon and the current dungeon. Switching the current dungeon
 * disables the old one and enables the new one. Each frame it passes the current dungeon its
 * elapsed time.
 */
using UnityEngine;

using PelbeLor.Library;

public class DungeonManager : TMonoSingleton<DungeonManager> 
{
	DungeonNormal	m_normalDungeon;
	Dungeon			m_currentDungeon;

	override public void Initialize()
	{
		m_currentDungeon = null;
	}
	override public void Destroy()
	{

	}

	public void SetNormalDungeon(DungeonNormal normalDungeon)
	{
		m_normalDungeon = normalDungeon;
	}

	public DungeonNormal GetNormalDungeon()
	{
		return m_normalDungeon;
	}

	public void SetCurrentDungeon(Dungeon dungeon)
	{
        // old
        if (m_currentDungeon != null)
        {
            m_currentDungeon.DungeonEnabled = false;
        }

        m_currentDungeon = dungeon;


        //new
        dungeon.DungeonEnabled = true;
        ForceUpdatePassive.CurrentDungeonChanged();
	}

	public Dungeon GetCurrentDungeon()
	{
		return m_currentDungeon;
	}

	void Update()
	{
		if (null != m_currentDungeon && Time.timeScale > 0f)
		{
			// Dividing by timeScale undoes time scaling, so dungeon time advances in unscaled
			// seconds. The timeScale check above skips paused frames and avoids dividing by zero.
			m_currentDungeon.AddTime(Time.deltaTime / Time.timeScale);
		}
	}
}
