/*
 * Builds each scene's objects in code. Register must run before Host.Start, because
 * SceneManager.LoadPending looks the scene name up in sceneBuilders, and a name that was never
 * registered throws. The chosen builder runs inside Host.Build, so no script wakes while the
 * objects are made and their fields are set; afterwards the new roots that are active wake. Title
 * and Win share one screen that differs only in ExitGame's isStart flag. The main scene wires
 * GameManager to templates that Host.Prefab takes out of the scene, so only their Instantiate
 * copies run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FMODUnity;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scenes' objects with their serialized fields, as the engine would load them from the scene
/// files.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        SceneManager.sceneBuilders["Title"] = TitleScene;
        SceneManager.sceneBuilders["Main"] = MainScene;
        SceneManager.sceneBuilders["Win"] = WinScene;
    }

    public static void TitleScene() => Screen(true);

    public static void WinScene() => Screen(false);

    private static void Screen(bool isStart)
    {
        ExitGame exit = Make("Screen").AddComponent<ExitGame>();
        TextMeshProUGUI loadingText = Text("Loading", exit.transform);
        loadingText.gameObject.AddComponent<TeleType>();
        // isStart and loadingText are private, so Set fills them by reflection, as a scene file
        // would.
        Set(exit, "isStart", isStart);
        Set(exit, "loadingText", loadingText);
    }

    public static void MainScene()
    {
        GameManager manager = Make("GameManager").AddComponent<GameManager>();
        // Each loop that draws again stays finite: stage 0 holds no special item, and from the
        // first trade on every stage offers more than one type.
        manager.stages = new[]
        {
            new Stage { types = new[] { ItemType.Apple }, tradesToUnlock = 0 },
            new Stage { types = new[] { ItemType.Apple, ItemType.Yarn }, tradesToUnlock = 1 },
            new Stage { types = new[] { ItemType.Yarn, ItemType.TennisBall }, tradesToUnlock = 3 }
        };
        manager.startWith = 5;
        manager.tradeTime = 30f;

        Transform npcParent = Make("NPCs").transform;
        manager.npcSpawnPoints = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // Spawn points sit at x 0, 4 and 8, all at z 8; NPCs sits at the origin, so these
            // world positions equal the local ones.
            manager.npcSpawnPoints[i] = Make("Spawn Point " + i, npcParent, new Vector3(i * 4f, 0f, 8f)).transform;
        }

        // Once out of the roots, the NPC and its bubble never wake through Build; they serve only
        // as what Instantiate copies.
        NPCController npc = Host.Prefab(Make("NPC")).AddComponent<NPCController>();
        npc.npcType = NPCType.YarnBall;
        GameObject bubble = Make("Bubble", npc.transform, new Vector3(0f, 2.5f, 0f));
        npc.itemRequesting = Make("Request Item", bubble.transform).AddComponent<ItemManager>();
        npc.itemRequesting.itemObjects = Models(npc.itemRequesting.transform);
        npc.itemRequestingText = Text("Request", bubble.transform);
        // Copies start with the bubble off too; NPCController.Update turns on the request item's
        // parent, this bubble, once a request arrives.
        bubble.SetActive(false);
        manager.npcPrefab = npc.gameObject;

        GameObject item = Host.Prefab(Make("Item"));
        item.AddComponent<Rigidbody>();
        item.AddComponent<BoxCollider>();
        item.AddComponent<ItemManager>().itemObjects = Models(item.transform);
        manager.itemPrefab = item;

        // It is set inactive before Build wakes the roots, so BagController's OnEnable first runs
        // when the bag is opened.
        manager.bagView = Make("Bag View", null, new Vector3(0f, -20f, 0f));
        manager.bagView.AddComponent<BagController>();
        manager.bagView.SetActive(false);

        manager.highlightedItem = Make("Highlighted Item").AddComponent<ItemManager>();
        manager.highlightedItem.itemObjects = Models(manager.highlightedItem.transform);
        manager.highlightedItemName = Text("Highlighted Name", manager.highlightedItem.transform);
        manager.textBubble = Bubble("Text Bubble");
        manager.textDialogue = Text("Dialogue", manager.textBubble.transform);
        manager.subtleTextBubble = Bubble("Subtle Text Bubble");
        manager.subtleTextDialogue = Text("Subtle Dialogue", manager.subtleTextBubble.transform);

        StudioEventEmitter music = Make("BGM").AddComponent<StudioEventEmitter>();
        music.playOnStart = true;
        Set(manager, "BGM", music);
        Set(manager, "PuzzleBGM", Make("PuzzleBGM").AddComponent<StudioEventEmitter>());

        manager.Player = Make("Player", null, new Vector3(0f, 1.7f, 0f));
        manager.Player.AddComponent<Camera>();
        GameObject overlay = Make("Overlay Camera", manager.Player.transform, manager.Player.transform.position);
        overlay.AddComponent<Camera>();
        overlay.AddComponent<MatchFOV>();
        // Make takes world positions, so the foot sits at y 0.05, which is 1.65 below the player
        // it hangs from.
        FootFarts foot = Make("Foot", manager.Player.transform, new Vector3(0f, 0.05f, 0f)).AddComponent<FootFarts>();
        foot.fart = Host.Prefab(Make("Fart"));
        Ground("ground", new Vector3(0f, -0.5f, 0f));
        Ground("dirt", new Vector3(10f, -0.5f, 0f));
    }

    private static GameObject Make(string name, Transform parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        // Both setters work in world space, so the object ends at the given position whatever its
        // parent.
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    private static TextMeshProUGUI Text(string name, Transform parent) => Make(name, parent).AddComponent<TextMeshProUGUI>();

    private static GameObject Bubble(string name)
    {
        GameObject bubble = Make(name);
        bubble.AddComponent<CanvasGroup>().alpha = 0f;
        return bubble;
    }

    /// <summary>
    /// One inactive model per item type, each with its own renderer and material.
    /// </summary>
    private static Dictionary<ItemType, GameObject> Models(Transform parent)
    {
        var models = new Dictionary<ItemType, GameObject>();
        foreach (ItemType type in Enum.GetValues<ItemType>())
        {
            // Each model gets its own new Material, so no two models share one.
            models[type] = Make(type.ToString(), parent);
            models[type].AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material() };
            models[type].SetActive(false);
        }
        return models;
    }

    private static void Ground(string tag, Vector3 position)
    {
        GameObject ground = Make(tag, null, position);
        ground.tag = tag;
        // A unit box scaled to 10 by 1 by 10 around y -0.5 has its top at y 0; the grounds at x 0
        // and x 10 span x -5 to 5 and x 5 to 15, and meet at x 5.
        ground.transform.localScale = new Vector3(10f, 1f, 10f);
        ground.AddComponent<BoxCollider>();
    }

    /// <summary>
    /// Sets a private serialized field, as the engine does when it loads a scene.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        // GetField gives null for a name it cannot find, and SetValue on that null throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
