using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Does the host's part that Unity would: it loads the scene, turns typed commands into the
/// player's presses, runs the frames and prints what the screen would show.
/// </summary>
public static class Program
{
    // The leader last shown, so that its fall can still be seen once it has left the path.
    static GameObject leader;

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
        string name = "Penguin";
        int best = 0;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--best" && i + 1 < args.Length) best = int.Parse(args[++i]);
            else name = args[i];
        }

        loadScene();
        GameManager.current.BestPoint = best;
        BoxMap.current.makeWay(name);
        show();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : "";
            float seconds;
            if (command == "forward") Console.WriteLine(BoxMap.current.setForward());
            else if (command == "turn") Console.WriteLine(BoxMap.current.setTurn());
            else if (command == "drop") Console.WriteLine(BoxMap.current.deleteWay());
            else if (command == "start") GameManager.current.isStart = true;
            else if (command == "reset")
            {
                BoxMap.current.reset();
                BoxMap.current.makeWay(name);
            }
            else if (command == "wait" && words.Length > 1 && float.TryParse(words[1], out seconds)) play(seconds);
            else Console.WriteLine("commands: forward, turn, drop, start, reset, wait S");
            play(0.5f);
            show();
        }
    }

    // Runs frames for the given seconds at 60 frames a second.
    static void play(float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            Engine.Frame(1f / 60);
        }
    }

    // The characters left, the gems, the types of the leader's box and the eight ahead (* a gem,
    // T the trophy), the leader's sprite and last clip, and the map's position.
    static void show()
    {
        BoxMap map = BoxMap.current;
        string path = "";
        if (map.characterlist.Count > 0)
        {
            leader = map.characterlist[0] as GameObject;
            LinkedListNode<GameObject> node = leader.GetComponent<Character>().Node;
            for (int i = 0; i <= 8 && node != null; i++, node = node.Next)
            {
                Box box = node.Value.GetComponent<Box>();
                string mark = box.Gem == null ? "" : box.Gem.name == "Trophy" ? "T" : "*";
                path += i == 0 ? " [" + box.Type + mark + "]" : " " + box.Type + mark;
            }
        }
        Console.WriteLine("characters " + map.characterlist.Count + "  gems " + map.GemCount + "  path" + path);

        AudioClip clip = leader.GetComponent<AudioSource>().clip;
        Vector3 pos = map.transform.localPosition;
        Console.WriteLine((map.characterlist.Contains(leader) ? "leader " : "fallen ") + leader.GetComponent<SpriteRenderer>().sprite.name
            + "  sound " + (clip == null ? "-" : clip.name) + "  map (" + pos.x.ToString("F1") + ", " + pos.y.ToString("F1") + ")");
    }
}
