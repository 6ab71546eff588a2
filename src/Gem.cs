using UnityEngine;

/// <summary>
/// A pickup on a box, on both the Gem and the Trophy prefabs. It is taken from and returned to
/// ObjectPool.
/// </summary>
public class Gem : Basic {

    public void reset()
    {
        move_function = move_none;

        Color tt = GetComponent<SpriteRenderer>().color;
        tt.a = 1f;
        GetComponent<SpriteRenderer>().color = tt;
    }

    public void eatGem()
    {
        // Taken by the leader: it leaves the path at once.
        this.deleteComplite();
    }

    public void deleteComplite()
    {
        ObjectPool.current.PoolObject(gameObject);
    }
}
