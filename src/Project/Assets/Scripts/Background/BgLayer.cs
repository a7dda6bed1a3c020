/*
 * Scrolls one background texture sideways by moving its `_MainTex` offset. `Initialize` must run
 * first to fetch the renderer and the starting offset. After that, each `DrawLayer` call moves the
 * offset forward.
 */
using UnityEngine;

public class BgLayer : MonoBehaviour{
	public float m_increment;

	private float m_posX = 0;
	private Renderer m_renderer = null;
	
	public void Initialize() {
		m_renderer = GetComponent<Renderer>();
		m_posX = m_renderer.material.GetTextureOffset("_MainTex").x;
	}

	public void DrawLayer(float speed = 1){
		m_posX += m_increment * Time.timeScale * speed;

		// Subtracting one keeps the extra amount, so 0.98 plus a step of 0.05 gives 1.03, which
		// becomes 0.03.
		if(m_posX > 1.0f)
			m_posX -= 1.0f;

		m_renderer.material.SetTextureOffset("_MainTex", new Vector2(m_posX, 0));
	}

	public void SetTexture(Texture _texture) { 
		m_renderer.material.mainTexture = _texture;
        m_renderer.material.SetTextureOffset("_MainTex", new Vector2(m_posX, 0));
    }

    public void SetGrayMode(bool grayMode)
    {
        m_renderer.material.SetFloat("_EffectAmount", grayMode ? 1 : 0);
    }
}
