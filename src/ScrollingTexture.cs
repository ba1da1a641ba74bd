/*
 * Scrolls a texture on one of this renderer's materials by adding uvAnimationRate times the frame
 * time to its offset each frame.
 */
using UnityEngine;

public class ScrollingTexture : MonoBehaviour {

    public int materialIndex = 0;
    public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
    public string textureName = "_MainTex";

    Vector2 uvOffset = Vector2.zero;

    void LateUpdate() 
    {
        // The offset keeps advancing while the renderer is disabled, so on re-enable it is where
        // continuous scrolling would have put it.
        uvOffset += ( uvAnimationRate * Time.deltaTime );
        if( GetComponent<Renderer>().enabled )
        {
            // Renderer.materials gives this renderer its own material instances, so other objects
            // sharing the material do not scroll.
            GetComponent<Renderer>().materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
        }
    }
}
