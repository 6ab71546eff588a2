using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BoxMapTests
{
    [Fact]
    public void makeWayBuildsThePathWithTheLeaderOnIt()
    {
        Program.loadScene();
        BoxMap.current.makeWay("Penguin");

        Character leader = (BoxMap.current.characterlist[0] as GameObject).GetComponent<Character>();
        LinkedList<GameObject> path = leader.Node.List;
        Assert.InRange(path.Count, 40, 65);
        Assert.Same(path.First.Next.Next.Next.Next.Next.Next, leader.Node);
    }
}
