// The host's two scenes. No scene file exists: scene 0 is one object with PreLoad; scene 1 is one
// root object for each of the game's root scripts (those nothing else creates), plus the few things
// the real scene holds that the code indexes or needs. The stand-in makes blank placeholders for
// every null serialized reference; here the host links, fills and sets what placeholders cannot know.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using UnityEngine;

static class Scenes
{
    static readonly Assembly game = typeof(LoadManager).Assembly;

    // Root scripts, created by name: a type not in the build yet is skipped.
    static readonly string[] rootScripts =
    {
        "LoadManager", "COPanelList", "COTitle", "COTitleSetting", "COOtherFunction", "COWeather",
        "COAbyssRankingList", "COEconomyFlowEffect", "SoundManager", "COMsgbox", "COItemPanelEffect",
        "GameCheat", "MapDataCord",
    };

    static Component panelList;

    public static void BuildScene0()
    {
        new GameObject("PreLoad").AddComponent(typeof(PreLoad));
    }

    public static void BuildScene1()
    {
        Player.ComponentAdded = OnComponentAdded;
        var scripts = new Dictionary<string, Component>();
        foreach (string name in rootScripts)
        {
            Type type = game.GetType(name);
            if (type != null && typeof(MonoBehaviour).IsAssignableFrom(type))
                scripts[name] = new GameObject(name).AddComponent(type);
        }
        scripts.TryGetValue("LoadManager", out Component loadManager);
        scripts.TryGetValue("COPanelList", out panelList);

        if (loadManager != null)
        {
            // Labels that the real scene keeps inactive (LoadManager tests innerVersionStr.activeSelf).
            foreach (string label in new[] { "innerVersionStr", "contestVersionStr", "fisherVersionStr" })
                ((GameObject)Get(loadManager, label)).SetActive(false);
            // The loading percentage sits on the loading canvas, which LoadManager hides when loading ends.
            Inside(loadManager, "loadingCanvas", "loadingPctStr");
            // Objects activated one a frame while loading (they are inactive until then).
            foreach (GameObject g in AddObjects(loadManager, "preloadStep2List", 3)) g.SetActive(false);
        }

        if (panelList != null)
        {
            // The abyss choose-list panel carries COAbyss; LoadManager points at the same panel, and
            // COAbyss shares the hero scroll bar and the chosen-hero panel with COPanelList.
            var abyssPanel = (GameObject)Get(panelList, "abyss_chooseList_panel");
            Component abyss = Attach(abyssPanel, "COAbyss");
            if (loadManager != null) Link(loadManager, "abyssChooseListPanel", abyssPanel);
            if (abyss != null)
            {
                Link(abyss, "heroChooseScrollBarInAbyss", Get(panelList, "heroChooseScrollBarInAbyss"));
                Link(abyss, "heroChoosedPanel", Get(panelList, "heroChoosedPanelInAbyss"));
            }

            // The ending tree: it zooms (COZoomingEndingTree) and holds the knot buttons (COEndingTree);
            // it sits in the ending list, which waits below the screen, and the list's more-info panel starts
            // hidden, as the code leaves them when closed.
            Inside(panelList, "endingList", "zoomingEndingTree");
            ((GameObject)Get(panelList, "endingList")).transform.localPosition = new Vector3(0f, -960f, 0f);
            ((GameObject)Get(panelList, "endingListMoreInfo")).transform.localScale = new Vector3(0f, 0f, 1f);
            var tree = (GameObject)Get(panelList, "zoomingEndingTree");
            Attach(tree, "COZoomingEndingTree");
            Attach(tree, "COEndingTree");

            // Story background layers: layer 1 is the city (COBackLayer_01_City); more are added
            // when the story is read (see FillDataPictures).
            GameObject city = AddObjects(panelList, "playingBackLayer_list", 1)[0];
            Attach(city, "COBackLayer_01_City");

            // The other-mode panels of the mode list, with their hidden and shown positions.
            List<GameObject> modes = AddObjects(panelList, "otherModePanel", 3);
            var hide = (List<Vector3>)Get(panelList, "otherModePanelHidePosition");
            var show = (List<Vector3>)Get(panelList, "otherModePanelShowPosition");
            for (int i = 0; i < modes.Count; i++)
            {
                show.Add(new Vector3(0f, 200f - 200f * i, 0f));
                hide.Add(new Vector3(600f, 200f - 200f * i, 0f));
            }

            // Drag hints: the bag code indexes 0..4 of both lists.
            AddObjects(panelList, "dragHint", 5);
            AddObjects(panelList, "dragHintBack", 5);
        }

        // The five reward buttons of the cultivate panel.
        if (scripts.TryGetValue("COOtherFunction", out Component otherFunction)) AddObjects(otherFunction, "positiveBtnStr", 5);

        // The settings' three volume bars (forge, music, other), one above the other in the settings
        // panel, each holding its mark: with both centres at 0 the bars span screen x 160..380 at y 580,
        // 480 and 380.
        if (scripts.TryGetValue("COTitleSetting", out Component titleSetting))
        {
            Inside(titleSetting, "otherFunctionCenter", "settingCenter");
            var bars = (GameObject[])Get(titleSetting, "volume_bar");
            var marks = (GameObject[])Get(titleSetting, "volume_rect");
            for (int i = 0; i < bars.Length; i++)
            {
                bars[i].transform.SetParent(((GameObject)Get(titleSetting, "settingCenter")).transform);
                bars[i].transform.localPosition = new Vector3(0f, 100f - 100f * i, 0f);
                marks[i].transform.SetParent(bars[i].transform);
            }
        }

        // The sound manager's clips, set in the real scene's Inspector: blank one-second clips named
        // "forge_1", "music_1", ... (the sounds are logged by name when played).
        if (scripts.TryGetValue("SoundManager", out Component sound))
            foreach (string field in new[] { "forgeClip", "systemClip", "storyClip", "musicClip" })
            {
                var clips = (AudioClip[])Get(sound, field);
                for (int i = 0; i < clips.Length; i++) clips[i] = AudioClip.Create(field.Replace("Clip", "_") + (i + 1), 44100, 1, 44100, false);
            }

        // The weather's counts and speeds, set in the real scene's Inspector (left at 0, no effect and no
        // sandstorm stone would ever appear or move).
        if (scripts.TryGetValue("COWeather", out Component weather))
            foreach (var (field, value) in new (string, object)[] { ("hotMaxCount", 20), ("snowMaxCount", 60), ("windTrailCount", 8),
                ("windLeafCount", 6), ("windStoneCount", 5), ("windTrailSpeed", new Vector3(-400f, 0f, 0f)),
                ("windLeafSpeed", new Vector3(-300f, -50f, 0f)), ("rotateSpeed", 180f), ("rainMaxCount", 60), ("rainOnGlassMaxCount", 15) })
                Set(weather, field, value);
    }

    // The loader prefabs carry texture lists in the real game; their copies are made by LoadManager
    // (LoadAndMakeTex) once the map and story data are read, so the lists are filled at that point,
    // as many as the data needs (blank textures; LoaderItems composes real pixels from them).
    static void OnComponentAdded(Component c)
    {
        switch (c.GetType().Name)
        {
            case "COEndingList":
                // The statistics texts are on the ending list's more-info panel.
                foreach (string field in new[] { "completePctStr", "endingGotCountStr", "normalEndingCountStr", "eggEndingCountStr", "bigEndingCountStr", "toBeContinueCountStr" })
                    ((GameObject)Get(c, field)).transform.SetParent(((GameObject)Get(panelList, "endingListMoreInfo")).transform);
                break;
            case "HeroBar":
                // The UI-rect editor's values sit in the bar's edit area (hidden unless edit mode).
                Inside(c, "editArea", "settingX", "settingY", "settingWidth", "settingHeight");
                break;
            case "LoaderHeros":
                AddTextures(c, "abyssHeroPic", Math.Max(LoadManager.heroCount, HeroPictureCount()), 256, 256);
                break;
            case "LoaderHeroPanels":
                AddTextures(c, "abyssHeroPanel", Math.Max(LoadManager.heroPanelCount, HeroPanelCount()), 540, 300);
                break;
            case "LoaderItems":
                AddTextures(c, "itemTextures", Math.Max(LoadManager.itemCount, ItemTextureCount()), 112, 112);
                FillDataPictures();
                break;
        }
    }

    static int HeroPictureCount() { return MapDataLib.abyss.abyssHeroList.Count; }

    static int HeroPanelCount()
    {
        int max = 0;
        foreach (MapDataAbyssHero hero in MapDataLib.abyss.abyssHeroList) max = Math.Max(max, hero.panelType);
        return max;
    }

    static int ItemTextureCount()
    {
        int max = 0;
        foreach (MapDataItem item in MapDataLib.mdItemLib.item)
            foreach (int picId in item.picIdList) max = Math.Max(max, picId);
        return max;
    }

    // COPanelList's abyss stage pictures (scenePicId) and story background layers
    // (sentence scenePrefabSwitchInt[0]), as many as the data read needs.
    static void FillDataPictures()
    {
        int stages = 1;
        foreach (MapDataAbyssStage stage in MapDataLib.abyss.stageList) stages = Math.Max(stages, stage.scenePicId);
        AddTextures(panelList, "abyssScenePrefab", stages, 540, 960);

        int layers = 1;
        foreach (MapStorySentence sentence in MapStory.sentences) layers = Math.Max(layers, sentence.scenePrefabSwitchInt[0]);
        var list = (IList)Get(panelList, "playingBackLayer_list");
        AddObjects(panelList, "playingBackLayer_list", layers - list.Count);
    }

    // ---- reflection helpers ----

    // The first active object carrying a script of that class name (index: the n-th, from 1).
    public static Component FindComponent(string className, int index)
    {
        foreach (GameObject g in Player.Objects)
        {
            if (!g.activeInHierarchy) continue;
            foreach (Component c in Player.Components(g))
                if (c.GetType().Name == className && --index == 0) return c;
        }
        return null;
    }

    // Adds a game script by name to an object (skipped when the type is not in the build yet).
    static Component Attach(GameObject g, string typeName)
    {
        Type type = game.GetType(typeName);
        if (g == null || type == null) return null;
        foreach (Component c in Player.Components(g)) if (c.GetType() == type) return c;
        return g.AddComponent(type);
    }

    // Points a serialized reference at an object another script holds; the placeholder made for it
    // is dropped.
    static void Link(Component c, string field, object target)
    {
        object old = Get(c, field);
        Set(c, field, target);
        if (old is GameObject g && !ReferenceEquals(old, target)) UnityEngine.Object.Destroy(g);
        else if (old is Component oc && !ReferenceEquals(old, target)) UnityEngine.Object.Destroy(oc.gameObject);
    }

    // Places the objects of some fields inside the object of another field of the same script.
    static void Inside(Component c, string parentField, params string[] childFields)
    {
        Transform parent = ((GameObject)Get(c, parentField)).transform;
        foreach (string field in childFields) ((GameObject)Get(c, field)).transform.SetParent(parent);
    }

    // Appends blank placeholders "field[i]" (children of the script's object) to a serialized list.
    static List<GameObject> AddObjects(Component c, string field, int count)
    {
        var list = (IList)Get(c, field);
        var added = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            var g = new GameObject(field + "[" + list.Count + "]");
            g.transform.SetParent(c.transform);
            list.Add(g);
            added.Add(g);
        }
        return added;
    }

    // Fills a serialized texture list up to `count` blank textures.
    static void AddTextures(Component c, string field, int count, int width, int height)
    {
        var list = (IList)Get(c, field);
        while (list.Count < count) list.Add(new Texture2D(width, height) { name = field + "[" + list.Count + "]" });
    }

    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static object Get(object target, string member)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(member, Any | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(target);
            PropertyInfo p = t.GetProperty(member, Any | BindingFlags.DeclaredOnly);
            if (p != null) return p.GetValue(target);
        }
        throw new MissingMemberException(target.GetType().Name, member);
    }

    static void Set(object target, string member, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(member, Any | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new MissingMemberException(target.GetType().Name, member);
    }
}
