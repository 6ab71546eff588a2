using UnityEngine;

/// <summary>
/// Does the host's part that Unity would: it loads the scene.
/// </summary>
public static class Program
{
    /// <summary>
    /// Makes what the scene would hold, set as in Unity's inspector, and runs the first frame.
    /// </summary>
    public static void loadScene()
    {
        Engine.NewScene();

        GameObject box = prefab("Box", 100, 70);
        box.AddComponent<Box>().msprit = sprites("box", 100, 70);

        GameObject penguin = prefab("Penguin", 100, 150);
        Character character = penguin.AddComponent<Character>();
        character.msprit = sprites("penguin", 100, 150);
        character.walk = new AudioClip("walk");
        character.character_sound = new AudioClip("character_sound");
        character.down = new AudioClip("down");

        GameObject gem = prefab("Gem", 40, 40);
        gem.AddComponent<Gem>();
        GameObject trophy = prefab("Trophy", 50, 60);
        trophy.AddComponent<Gem>();

        // The pool wakes only once its prefabs are set, as a scene's values are in place before
        // Awake.
        GameObject pool = new GameObject("ObjectPool");
        pool.SetActive(false);
        pool.AddComponent<ObjectPool>().prefabs = new GameObject[] { box, gem, trophy, penguin };
        pool.SetActive(true);

        new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("BoxMap").AddComponent<BoxMap>();
        Engine.Frame(0);
    }

    // A prefab asset: never in play, with a blank sprite.
    static GameObject prefab(string name, float width, float height)
    {
        GameObject prefab = new GameObject(name);
        prefab.SetActive(false);
        prefab.AddComponent<SpriteRenderer>().sprite = new Sprite(name, width, height);
        return prefab;
    }

    // One blank sprite per box type, named by it.
    static Sprite[] sprites(string name, float width, float height)
    {
        return new Sprite[] {
            new Sprite(name + "_easy", width, height),
            new Sprite(name + "_normal", width, height),
            new Sprite(name + "_hard", width, height)
        };
    }

    static void Main(string[] args)
    {
        loadScene();
        BoxMap.current.makeWay("Penguin");
    }
}
