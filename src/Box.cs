using UnityEngine;
using System.Collections;

/// <summary>
/// A tile of the path. Type is the step that led to it (0 easy, 1 normal, 2 hard) and picks its
/// sprite; Gem is the pickup on it, or null. It is taken from and returned to ObjectPool.
/// </summary>
public class Box : Basic {

    /// <summary>
    /// One sprite per box type.
    /// </summary>
    public Sprite[] msprit;

    GameObject mgem;
    int mtype;

    public GameObject Gem
    {
        get { return mgem; }
        set { mgem = value; }
    }

    public int Type
    {
        get { return mtype; }
        set { mtype = value; }
    }

    public void reset()
    {
        // A box only rides on the map until it falls, so it holds still.
        move_function = move_none;

        Color color = GetComponent<SpriteRenderer>().color;
        color.a = 1f;
        GetComponent<SpriteRenderer>().color = color;
        GetComponent<SpriteRenderer>().sprite = msprit[mtype];
    }

    public void dropBox()
    {
        move_function = move_down_fadeout2;
        StartCoroutine(deleteBox());
    }

    public IEnumerator deleteBox()
    {
        // Back to the pool once the fall has played.
        yield return new WaitForSeconds(2);
        this.deleteComplete();
    }

    public void deleteComplete()
    {
        this.reset();
        ObjectPool.current.PoolObject(gameObject);
    }
}
