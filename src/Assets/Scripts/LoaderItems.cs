/*
 * On Start, gives every map item a pic texture. An item with one pic id uses that texture
 * directly. An item with two or more gets a new 112x112 composite: a copy of the base texture with
 * the second id's texture shrunk by half into the quadrant above and to the right. Pic ids are
 * 1-based indexes into the inspector list. Afterwards it sets hasComplete, which the loading
 * manager polls.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoaderItems : MonoBehaviour{
    public bool hasComplete;
    [SerializeField] 
    private List<Texture2D> itemTextures = new List<Texture2D>();

    void Start(){
        for (int itemCount = MapDataLib.mdItemLib.item.Count, j = 1; j <= itemCount; j++){
            // picIdList must have at least one entry. Only the first two ids are ever used.
            int basePicId = MapDataLib.mdItemLib.item[j - 1].picIdList[0];
            int crystalPicId = 0;
            if (MapDataLib.mdItemLib.item[j - 1].picIdList.Count >= 2)
            {
                crystalPicId = MapDataLib.mdItemLib.item[j - 1].picIdList[1];
            }
            //先替换1x1
            if (MapDataLib.mdItemLib.item[j - 1].picIdList.Count == 1)
            {
                MapDataLib.mdItemLib.item[j - 1].pic = itemTextures[basePicId - 1];
            }else{
                // The base and crystal textures must be readable on the CPU and at least 112
                // pixels on each side for GetPixel to return real pixels.
                Texture2D combinedPic = new Texture2D(112, 112);
                for (int n = 1; n <= 112; n++)
                {
                    for (int m = 1; m <= 112; m++)
                    {
                        combinedPic.SetPixel(n - 1, m - 1, itemTextures[basePicId - 1].GetPixel(n - 1, m - 1));
                    }
                }
                // Target x and y from 56 to 111 make up the high-x, high-y quadrant. Texture pixel
                // origin is at the bottom left, so this is the top-right corner.
                for (int n = 57; n <= 112; n++)
                {
                    for (int m = 57; m <= 112; m++)
                    {
                        // Every second source pixel is sampled. Target 57 reads source 0 and
                        // target 112 reads source 110, which halves the image. A crystal pixel
                        // with alpha of 0.01 or less leaves the base pixel showing.
                        if (itemTextures[crystalPicId - 1].GetPixel((n - 57) * 2, (m - 57) * 2).a > 0.01f)
                        {
                            combinedPic.SetPixel(n - 1, m - 1, itemTextures[crystalPicId - 1].GetPixel((n - 57) * 2, (m - 57) * 2));
                        }
                    }
                }
                // Apply uploads the SetPixel changes; without it the texture would not show them.
                combinedPic.Apply();
                MapDataLib.mdItemLib.item[j - 1].pic = combinedPic;
            }
        }
        hasComplete = true;
    }

    void Update(){
        
    }
}
