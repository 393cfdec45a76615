/*
 * A particle-effect request for the item panel, with type, intensity and position. By default it
 * is a forge effect at intensity 1 placed at the origin.
 */
using UnityEngine;

public class ItemPanelEffect{
    public ParticleEffectsType type;
    public float intensity;
    public Vector3 position;
    public ItemPanelEffect(){
        type = ParticleEffectsType.forge;
        intensity = 1.0f;
        position = new Vector3(0,0,0);
    }
    public ItemPanelEffect(ParticleEffectsType type1, float intensity1, Vector3 position1){
        type = type1;
        intensity = intensity1;
        position = position1;
    }
    /// <summary>
    /// The copy constructor copies each field; Vector3 is a struct, so the copy's position is
    /// independent of the source.
    /// </summary>
    public ItemPanelEffect(ItemPanelEffect ipe){
        type = ipe.type;
        intensity = ipe.intensity;
        position = ipe.position;
    }
}
