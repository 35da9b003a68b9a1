/*
 * Changes the main texture of one material slot on this object's MeshRenderer, caching that
 * material in Awake and fetching it again if the cache is missing.
 */
using UnityEngine;

public class TextureLocalization : MonoBehaviour
{
    protected Material mat;
    public int materialIndex;

    protected void Awake()
    {
        mat = GetComponent<MeshRenderer>().materials[materialIndex];
    }

    public void ChangeTexture(Texture texture)
    {
        if (!mat)
        {
            mat = GetComponent<MeshRenderer>().materials[materialIndex];
        }
        
        mat.mainTexture = texture;
    }
}
