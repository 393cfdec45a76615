using System.Collections.Generic;
using UnityEngine;

public class LoaderItems : MonoBehaviour{
    public bool hasComplete;
    [SerializeField] 
    private List<Texture2D> itemTextures = new List<Texture2D>();

    void Start(){
        for (int i = MapDataLib.mdItemLib.item.Count, j = 1; j <= i; j++){
            int x = MapDataLib.mdItemLib.item[j - 1].picIdList[0];
            int y = 0;
            if (MapDataLib.mdItemLib.item[j - 1].picIdList.Count >= 2)
            {
                y = MapDataLib.mdItemLib.item[j - 1].picIdList[1];
            }
            //先替换1x1
            if (MapDataLib.mdItemLib.item[j - 1].picIdList.Count == 1)
            {
                MapDataLib.mdItemLib.item[j - 1].pic = itemTextures[x - 1];
            }else{
                Texture2D t1 = new Texture2D(112, 112);
                for (int n = 1; n <= 112; n++)
                {
                    for (int m = 1; m <= 112; m++)
                    {
                        t1.SetPixel(n - 1, m - 1, itemTextures[x - 1].GetPixel(n - 1, m - 1));
                    }
                }
                for (int n = 57; n <= 112; n++)
                {
                    for (int m = 57; m <= 112; m++)
                    {
                        if (itemTextures[y - 1].GetPixel((n - 57) * 2, (m - 57) * 2).a > 0.01f)
                        {
                            t1.SetPixel(n - 1, m - 1, itemTextures[y - 1].GetPixel((n - 57) * 2, (m - 57) * 2));
                        }
                    }
                }
                t1.Apply();
                MapDataLib.mdItemLib.item[j - 1].pic = t1;
            }
        }
        hasComplete = true;
    }

    void Update(){
        
    }
}
