/*
 * On Start, replaces the contents of the shared MapDataAbyss.abyssHeroPanel list with the textures
 * assigned in the inspector, in order, then sets hasComplete for the loading manager to poll.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoaderHeroPanels : MonoBehaviour{
    public bool hasComplete;
    [SerializeField] 
    private List<Texture2D> abyssHeroPanel = new List<Texture2D>();

    void Start(){
        int length = abyssHeroPanel.Count;
        MapDataAbyss.abyssHeroPanel.Clear();
        for (int i = 1; i <= length; i++){
            MapDataAbyss.abyssHeroPanel.Add(abyssHeroPanel[i - 1]);
        }
        hasComplete = true;
    }

    void Update(){
    }
}
