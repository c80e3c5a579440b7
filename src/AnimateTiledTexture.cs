using UnityEngine;
using System.Collections;

class AnimateTiledTexture : MonoBehaviour
{
    // Uses a tiled texture (e.g. a sprite sheet) as an animated textures
    // by changing the offset and tiling values.
    //
    // If used for a sprite sheet, set the tile size to e.g. (0.25, 0.25) for
    // a 4x4 sprite map (1 sprite = 1/4 of the width a height of the texture).
    //
    // Place this script on a game object with a material using a tiling
    // texture, e.g. the default plane object.

    int index = 0;
    public int columns = 2;
    public int rows = 2;
    public float framesPerSecond = 10f;

    void Start()
    {
        StartCoroutine(updateTiling());
        // Set the tile size of the texture (in UV units), based on rows and columns
        Vector2 size = new Vector2(1.0f / columns, 1.0f / rows);
        // Shared material, so every renderer using it changes too.
        renderer.sharedMaterial.SetTextureScale("_MainTex", size);
    }

    IEnumerator updateTiling()
    {
        while (true)
        {
            // Move to the next index
            index++;
            if (index >= rows * columns)
                index = 0;
            // Split into x and y indexes
            Vector2 offset = new Vector2((float)index / columns - (index / columns), (float)(index / columns) / (float)rows);

            renderer.sharedMaterial.SetTextureOffset("_MainTex", offset);

            yield return new WaitForSeconds(1f / framesPerSecond);
        }
    }
}
