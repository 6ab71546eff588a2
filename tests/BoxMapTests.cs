/*
 * Drives the path game through the scene that Program.loadScene builds, pressing BoxMap's moves as
 * the host does and advancing Engine frames 60 to the second. Each test starts from a fresh scene,
 * then checks the state of the path, the characters, the pool and the map's position. The helpers
 * find the leader as the first entry of characterlist, choose the press that fits the next box's
 * type, and check what a right move or a fall leaves behind. Tests must run one at a time because
 * the scene and the current singletons are static.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The scene is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BoxMapTests
{
    /// <summary>
    /// BestPoint is set before makeWay because the trophy's tile is chosen from it while the path
    /// is made.
    /// </summary>
    static BoxMap start(int best_point = 0)
    {
        Program.loadScene();
        GameManager.current.BestPoint = best_point;
        BoxMap.current.makeWay("Penguin");
        return BoxMap.current;
    }

    static Character leader()
    {
        return (BoxMap.current.characterlist[0] as GameObject).GetComponent<Character>();
    }

    static Box box(LinkedListNode<GameObject> node)
    {
        return node.Value.GetComponent<Box>();
    }

    /// <summary>
    /// The loop runs while i is below seconds times 60, so 0.4 seconds gives 24 frames and 2
    /// seconds gives 120.
    /// </summary>
    static void play(float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            Engine.Frame(1f / 60);
        }
    }

    /// <summary>
    /// Forward fits when the next box has the same type as the leader's, and turn when it differs;
    /// the press's answer is returned, and the tests expect 1 for a right move.
    /// </summary>
    static int rightMove(BoxMap map)
    {
        Character character = leader();
        return box(character.Node).Type == box(character.Node.Next).Type ? map.setForward() : map.setTurn();
    }

    // Right moves until the next box has another type than the leader's.
    static Character walkToTurn(BoxMap map)
    {
        while (box(leader().Node).Type == box(leader().Node.Next).Type) map.setForward();
        return leader();
    }

    /// <summary>
    /// next is the node captured before the press; the leader must now stand on it, both ends of
    /// the path must hold other boxes than first and last, and the sprite must follow the new box's
    /// type.
    /// </summary>
    static void assertRightMove(Character character, LinkedListNode<GameObject> next, GameObject first, GameObject last)
    {
        Assert.Same(next, character.Node);
        Assert.NotSame(last, next.List.Last.Value);
        Assert.NotSame(first, next.List.First.Value);
        Assert.Equal("walk", character.GetComponent<AudioSource>().clip.name);
        Assert.Same(character.msprit[box(next).Type], character.GetComponent<SpriteRenderer>().sprite);
    }

    /// <summary>
    /// A fallen leader has no node and has left characterlist; within 24 frames its x has changed
    /// and "down" is its last clip, and after 120 more frames its object is inactive.
    /// </summary>
    static void assertFalls(BoxMap map, Character character)
    {
        Assert.Null(character.Node);
        Assert.False(map.characterlist.Contains(character.gameObject));
        float x = character.transform.localPosition.x;
        play(0.4f);
        Assert.NotEqual(x, character.transform.localPosition.x);
        Assert.Equal("down", character.GetComponent<AudioSource>().clip.name);
        play(2f);
        Assert.False(character.gameObject.activeSelf);
    }

    [Fact]
    public void makeWayBuildsThePathAndPlacesTheCharacters()
    {
        Program.loadScene();
        BoxMap.current.character_count = 3;
        // An unknown name still gives Penguin characters.
        BoxMap.current.makeWay("Nobody");

        List<GameObject> path = leader().Node.List.ToList();
        Assert.InRange(path.Count, 40, 65);
        Assert.All(path.Take(15), b => Assert.Equal(1, b.GetComponent<Box>().Type));
        Assert.Equal(3, BoxMap.current.characterlist.Count);
        for (int i = 0; i < 3; i++)
        {
            GameObject character = BoxMap.current.characterlist[i] as GameObject;
            Assert.Equal("Penguin", character.name);
            // The leader stands on path index 6 and each next character one box behind it, so the
            // third is on index 4.
            Assert.Same(path[6 - i], character.GetComponent<Character>().Node.Value);
        }
    }

    [Fact]
    public void setForwardMovesOnTheSameTypeAndDropsOnAnother()
    {
        BoxMap map = start();
        Character character = leader();
        LinkedListNode<GameObject> next = character.Node.Next;
        GameObject first = next.List.First.Value, last = next.List.Last.Value;
        Assert.Equal(1, map.setForward());
        assertRightMove(character, next, first, last);

        walkToTurn(map);
        // After walkToTurn the next box has another type, so forward answers 0 and the leader
        // falls.
        Assert.Equal(0, map.setForward());
        assertFalls(map, character);
    }

    [Fact]
    public void setTurnMovesOnAnotherTypeAndDropsOnTheSame()
    {
        BoxMap map = start();
        Character character = walkToTurn(map);
        LinkedListNode<GameObject> next = character.Node.Next;
        GameObject first = next.List.First.Value, last = next.List.Last.Value;
        Assert.Equal(1, map.setTurn());
        assertRightMove(character, next, first, last);

        while (box(character.Node).Type != box(character.Node.Next).Type) map.setTurn();
        // The loop above stops once the next box has the same type, so a turn now answers 0.
        Assert.Equal(0, map.setTurn());
        assertFalls(map, character);
    }

    [Fact]
    public void deleteWayDropsTheOldestBoxAndAnswersByIsStart()
    {
        BoxMap map = start();
        GameObject first = leader().Node.List.First.Value;
        Assert.True(map.deleteWay());
        Assert.NotSame(first, leader().Node.List.First.Value);
        // The box's fall returns it to the pool after two seconds, so a little longer leaves it
        // inactive.
        play(2.1f);
        Assert.False(first.activeSelf);

        foreach (bool is_start in new[] { false, true })
        {
            map = start();
            GameManager.current.isStart = is_start;
            for (int i = 0; i < 6; i++) Assert.True(map.deleteWay());
            // With the leader on the seventh box, six drops leave it standing; the seventh takes
            // its box and the character falls, and that drop answers true only while isStart is
            // false.
            Assert.Equal(!is_start, map.deleteWay());
            Assert.Empty(map.characterlist);
        }
    }

    [Fact]
    public void mapFollowsTheBoxFourAheadOfTheLeader()
    {
        BoxMap map = start();
        Vector3 box_pos = leader().Node.Next.Next.Next.Next.Value.transform.localPosition;
        Vector3 before = map.transform.localPosition;
        play(1f);
        Vector3 after = map.transform.localPosition;
        // The map eases toward minus the position of the box four ahead, so after 60 frames it has
        // moved at least one unit that way without passing it; y is allowed three units of margin.
        Assert.InRange(after.x, -box_pos.x, before.x - 1);
        Assert.InRange(after.y, -box_pos.y - 3, before.y - 1);

        // Three boxes ahead: the camera holds still.
        leader().Node = leader().Node.List.Last.Previous.Previous.Previous;
        play(0.1f);
        // With only three boxes ahead of the leader, the map's position does not change.
        Assert.Equal(after, map.transform.localPosition);
    }

    [Fact]
    public void resetPoolsEverythingAndMakeWayReusesIt()
    {
        // A best point of 5 puts a trophy among the gems, and GemCount is set so that reset can be
        // seen to clear it.
        BoxMap map = start(5);
        map.GemCount = 2;
        List<GameObject> boxes = leader().Node.List.ToList();
        List<GameObject> gems = boxes.Select(b => b.GetComponent<Box>().Gem).Where(g => g != null).ToList();
        GameObject character = leader().gameObject;
        map.reset();

        Assert.Empty(map.characterlist);
        Assert.Equal(0, map.GemCount);
        Assert.False(character.activeSelf);
        Assert.All(boxes, b => Assert.False(b.activeSelf));
        Assert.All(gems, g => Assert.False(g.activeSelf));

        map.makeWay("Penguin");
        Assert.Same(character, leader().gameObject);
        // The pool hands back its most recent instance first, so the new path's first boxes all
        // come from the old path.
        Assert.All(leader().Node.List.Take(boxes.Count), b => Assert.Contains(b, boxes));
    }

    [Fact]
    public void aSecondBoxMapDestroysItself()
    {
        BoxMap map = start();
        GameObject second = new GameObject("BoxMap");
        second.AddComponent<BoxMap>();
        Assert.Same(map, BoxMap.current);
        // The stub's == treats a destroyed object as null, so this shows the second BoxMap
        // destroyed itself.
        Assert.True(second == null);
    }

    [Fact]
    public void addWayNeverJoinsEasyAndHard()
    {
        BoxMap map = start();
        for (int i = 0; i < 100; i++)
        {
            // Every right move is expected to answer 1, and no two neighbouring boxes on the path
            // may be easy and hard.
            Assert.Equal(1, rightMove(map));
            int[] types = leader().Node.List.Select(b => b.GetComponent<Box>().Type).ToArray();
            for (int j = 1; j < types.Length; j++) Assert.NotEqual(2, System.Math.Abs(types[j] - types[j - 1]));
        }
    }

    [Fact]
    public void trophyLiesOnTheBestPointTile()
    {
        start(5);
        // The trophy lies five boxes past the leader, which is path index 11.
        LinkedListNode<GameObject> node = leader().Node.Next.Next.Next.Next.Next;
        Assert.Equal("Trophy", box(node).Gem.name);

        start(0);
        Assert.DoesNotContain(leader().Node.List, b => b.GetComponent<Box>().Gem != null && b.GetComponent<Box>().Gem.name == "Trophy");
    }

    [Fact]
    public void aGemTakenCountsOnceAndAnInactiveOneNot()
    {
        BoxMap map = start();
        while (box(leader().Node.Next).Gem == null) rightMove(map);
        Box gem_box = box(leader().Node.Next);
        rightMove(map);
        Assert.Equal(1, map.GemCount);
        // A taken gem counts once and is cleared from its box; the inactive one below adds nothing
        // and stays on its box.
        Assert.Null(gem_box.Gem);

        while (box(leader().Node.Next).Gem == null) rightMove(map);
        gem_box = box(leader().Node.Next);
        gem_box.Gem.SetActive(false);
        rightMove(map);
        Assert.Equal(1, map.GemCount);
        Assert.NotNull(gem_box.Gem);

        // A wrong move onto a gem does not take it.
        while (box(leader().Node.Next).Gem == null) rightMove(map);
        gem_box = box(leader().Node.Next);
        // The press is chosen the wrong way round on purpose.
        Assert.Equal(0, box(leader().Node).Type == gem_box.Type ? map.setTurn() : map.setForward());
        Assert.Equal(1, map.GemCount);
        Assert.True(gem_box.Gem.activeSelf);
    }

    [Fact]
    public void pressesAfterTheRunIsOverAnswerZero()
    {
        BoxMap map = start();
        // The first fifteen boxes are all normal, so a turn from the start is wrong and the leader
        // falls; every press after that answers 0.
        Assert.Equal(0, map.setTurn());
        Assert.Equal(0, map.setForward());
        Assert.Equal(0, map.setTurn());
    }

    [Fact]
    public void setStateKeepsTheSpriteWhereASlotIsEmpty()
    {
        start();
        Character character = leader();
        Sprite[] sprites = character.msprit;
        SpriteRenderer renderer = character.GetComponent<SpriteRenderer>();
        character.msprit = new Sprite[] { sprites[0], sprites[1], null };
        // A null slot leaves the renderer's sprite unchanged, so the leader keeps the normal
        // sprite it had on the starting box.
        character.setState(2);
        Assert.Same(sprites[1], renderer.sprite);

        character.setState(0);
        character.msprit[0] = null;
        character.setState(1);
        Assert.Same(sprites[0], renderer.sprite);
    }
}
