using UnityEngine;

/// <summary>
/// A pickup on a box, on both the Gem and the Trophy prefabs. It is taken from and returned to
/// ObjectPool.
/// </summary>
public class Gem : Basic {

    public void reset()
    {
        move_function = move_none;

        Color color = GetComponent<SpriteRenderer>().color;
        color.a = 1f;
        GetComponent<SpriteRenderer>().color = color;
    }

    public void eatGem()
    {
        // Taken by the leader: it leaves the path at once.
        this.deleteComplete();
    }

    public void deleteComplete()
    {
        ObjectPool.current.PoolObject(gameObject);
    }
}
