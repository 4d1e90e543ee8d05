/*
 * Plays a sprite-sheet animation by stepping the main texture's offset across a grid of
 * m_uvAnimTilesCntX by m_uvAnimTilesCntY tiles, one tile every m_speed milliseconds. Start sets up
 * the tile size and frame count and scales the object. Update restarts the clock on its first run,
 * then picks the tile for the elapsed time. Playback either loops or, when not looped, stops and
 * can destroy the whole root.
 */
using UnityEngine;

public class NG_SpriteAnimation : MonoBehaviour 
{
	public int m_uvAnimTilesCntX = 1;
	public int m_uvAnimTilesCntY = 1;
	/// <summary>
	/// Milliseconds per frame, so a larger value is slower; it must not be 0 because it divides the
	/// elapsed time.
	/// </summary>
	public int m_speed = 100;

    public bool m_removeObjectAfterComplete;
    public bool m_detachChildren;
	public bool m_looped = true;
	public float m_scale = 1.0f;
	
	private Material m_material;
	
	private bool m_wasStarted;
	
    private Vector2 m_curOffset;
    private Vector2 m_tileSize;
    private Vector2 m_renderTileSize; 

	
	private float m_startTime;
	
	private int m_framesCount;
	
	void Start ()
	{
		if (renderer.material != null)
		{
			m_material = renderer.material;		
		}
		
        m_curOffset = new Vector2(0.0f, 0.0f);
        m_tileSize = new Vector2(1.0f / m_uvAnimTilesCntX, 1.0f / m_uvAnimTilesCntY);
        m_renderTileSize = m_tileSize;
        m_renderTileSize.y = - m_renderTileSize.y;
        m_framesCount = m_uvAnimTilesCntX * m_uvAnimTilesCntY;

        transform.localScale = transform.localScale * m_scale;

        m_startTime = Time.time;
        updateAnimation();		
	}
	
    private void updateAnimation()
    {
        // Example: 350 ms elapsed at 100 ms per frame gives frame 3.
        int frame = (int)((Time.time - m_startTime) * 1000) / m_speed;
        if (frame >= m_framesCount && !m_looped)
        {
            if (m_removeObjectAfterComplete)
            {
                // Detaching first keeps the children alive when the root is destroyed.
                if (m_detachChildren)
                    transform.DetachChildren();
                Destroy(gameObject.transform.root.gameObject);
            }
            return;
        }

        // Wraps looped playback; a finished non-looped animation never gets here.
        frame %= m_framesCount;
        int column = frame % m_uvAnimTilesCntX;
        int row = frame / m_uvAnimTilesCntX;

        m_curOffset.x = m_tileSize.x * column;
        // Rows run from the top of the texture down: with 4 by 2 tiles, frame 3 is column 3, row
        // 0, giving offset (0.75, 0.5).
        m_curOffset.y = 1.0f - m_tileSize.y - m_tileSize.y * row;

        renderer.material.SetTextureOffset("_MainTex", m_curOffset);
        renderer.material.SetTextureScale("_MainTex", m_tileSize);
    }

	void Update()
	{
        // Without a material found in Start, the animation never advances.
        if (m_material == null)
            return;
		if (!m_wasStarted)
		{
			m_wasStarted = true;
			// Timing restarts at the first Update, so frames count from then rather than from
			// Start.
			m_startTime = Time.time;

		}
        updateAnimation();
	
	} //Update
}
