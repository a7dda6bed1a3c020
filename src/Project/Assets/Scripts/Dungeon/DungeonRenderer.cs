/*
 * Wraps the dungeon background prefab. The constructor loads the prefab, sets its local y to 1.5
 * and takes its `RendererComponent`, which receives the background, fade and scrolling calls. It
 * also holds the transform that creatures are parented under. `SetCreatureParent` must be called
 * before `ResetCreatureParentPosition` or `UpdateBackgroundLayer`.
 */
using UnityEngine;
using System;

public class DungeonRenderer : PrefabObject, IDisposable
{
	private bool m_isDisposed;
	private RendererComponent m_component;

	private Transform m_creatureParent;

	public DungeonRenderer()
    {
		m_isDisposed = false;

		loadPrefabObject("DungeonBackground/2", Vector3.one, Vector3.zero);
		setDefaultPosition();

		m_component = m_prefabObject.GetComponent<RendererComponent>();
	}

	public Transform GetCreatureParent()
	{
		return m_creatureParent;
	}

	public void SetCreatureParent(Transform parent)
	{
		m_creatureParent = parent;
	}

	public void ResetCreatureParentPosition()
	{
		m_creatureParent.position = Vector3.zero;
	}

	public void Disable()
	{
		m_rootObject.gameObject.SetActive(false);
	}

	public void Enable()
    {
		m_rootObject.gameObject.SetActive(true);
    }

    private void setDefaultPosition()
    {
		Vector3 position = GetTransform().localPosition;
		position.y = 1.5f;
		GetTransform().localPosition = position;
	}

	public void SetDungeonBackground(int id)
	{
		m_component.SetDungeonBackgroundImages(id);
	}

	public void PlayNormalDungeonNextLevelStartAnimation(Action taskDone)
	{
		m_component.FadeIn(taskDone);
	}

	public void PlayNormalDungeonNextLevelEndAnimation(Action taskDone)
    {
		m_component.FadeOut(taskDone);
	}

	public void PlayOffsetAnimation(float speed)
	{
		m_component.PlayOffsetAnimation(speed);
	}

	/// <summary>
	/// The target is always one unit to the left, so `MoveTowards` moves the creature parent left
	/// at `speed` units per second. Each frame's step is capped at one unit.
	/// </summary>
	public void UpdateBackgroundLayer(float speed){
		m_component.UpdateLayer(speed);

		Vector3 backgroundPos = m_creatureParent.position;
		backgroundPos.x -= 1f;
		m_creatureParent.position = Vector3.MoveTowards(m_creatureParent.position, backgroundPos, speed * Time.deltaTime);
	}

	/// <summary>
	/// The flag makes `base.Dispose` run only once, even when `Dispose` is called again.
	/// </summary>
	public void Dispose()
    {
		if (m_isDisposed)
			return;

		base.Dispose();

		m_isDisposed = true;
	}
}
