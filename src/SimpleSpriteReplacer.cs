using UnityEngine;

/*! Скрипт замещает SimpleSprite (прямоугольную пивотированную картинку для прямоульник в меше) Unity asset
 * при создании игрового объекта
 */

public class SimpleSpriteReplacer : MonoBehaviour {
    /// <summary>
    /// An empty or null name leaves the sprite hidden, because Awake has already turned its
    /// renderer off.
    /// </summary>
    private string m_imageAsset;

    public string imageAsset { get { return m_imageAsset; } set { m_imageAsset = value; } }

    void Awake () 
	{
        // This assumes a SimpleSprite exists on this object or a child; otherwise the next line
        // throws.
        SimpleSprite sprite = gameObject.GetComponentInChildren<SimpleSprite>();     
        
        // clear renderer
        sprite.GetComponent<Renderer>().enabled = false;
    }
	
	// Вычитывает новый ассет спрайта из папки Resources, 
	void Start () {
        Debug.Log("+_++++++++++++++++++____+++++++++ ");

		// вычитываем ассет спрайта
		if ((m_imageAsset != null) && (m_imageAsset != string.Empty))
        {
			// The name is a path under a Resources folder without extension; a non-texture asset
			// also yields null here.
			Texture2D image = Resources.Load(m_imageAsset) as Texture2D;
			if (image != null)
			{
				SimpleSprite sprite = gameObject.GetComponentInChildren<SimpleSprite>();            

				// replace material
				sprite.GetComponent<Renderer>().material.mainTexture = image;

				// set sprite dimensions in pixels
				sprite.SetPixelDimensions(image.width, image.height);

				// set sprite size
				sprite.SetSize(image.width, image.height);

				// set uvmap for sprite
				sprite.SetUVs(new Rect(0.0f, 0.0f, 1.0f, 1.0f));

				// enable renderer
				sprite.GetComponent<Renderer>().enabled = true;	
                
                // The renderer is only shown again after a successful load.
                Debug.Log("SimpleSpriteReplacer::Start Texture was replaced to " + m_imageAsset);
			}
            else
			    Debug.Log("!!!! ERROR !!!! SimpleSpriteReplacer::Start Resource for image " + m_imageAsset + " not found"); 
		}

        // выкидываем его их логики
        this.enabled = false;
    }
}
