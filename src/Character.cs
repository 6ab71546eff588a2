/*
 * A pooled character that walks BoxMap's path: it keeps the box node it stands on, swaps its
 * sprite to match the box type and plays its own sounds. When dropped it plays a fall sound, fades
 * out through the move function it inherits, and returns itself to the pool after two seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Character : Basic {

    /// <summary>
    /// Sprites indexed by box type 0 to 2; setState ignores a request when either the new or the
    /// current slot is empty.
    /// </summary>
    public Sprite[] msprit;
    private int mstate = 1;

    // audio
    public AudioClip walk;
    public AudioClip character_sound;
    public AudioClip down;
    private AudioSource audiosource;

    public int gem;
    LinkedListNode<GameObject> mnode;

    public LinkedListNode<GameObject> Node
    {
        get { return mnode; }
        set { mnode = value; }
    }

    // Use this for initialization
    void Awake()
    {
        // Starts on the type 1 sprite before any box is assigned.
        this.init();
        this.setState(1);

        this.audiosource = gameObject.AddComponent<AudioSource>();
        this.audiosource.loop = false;
    }

    /// <summary>
    /// Prepares a pooled character for reuse: destination-based movement, scale 0.3, full alpha
    /// after a fade, and no node.
    /// </summary>
    public void reset()
    {
        move_function = move_dest;
        Vector3 scale = new Vector3();
        scale.x = 0.3f;
        scale.y = 0.3f;
        transform.localScale = scale;

        Color color = GetComponent<SpriteRenderer>().color;
        color.a = 1f;
        GetComponent<SpriteRenderer>().color = color;

        mnode = null;
    }

    public void setState(int state)
    {
        if (msprit[state] == null || msprit[mstate] == null) return;

        mstate = state;
        GetComponent<SpriteRenderer>().sprite = msprit[mstate];
    }

    void Start()
    {
        
    }
    public void PlaySound(AudioClip audioclip)
    {
        audiosource.clip = audioclip;
        audiosource.Play();
    }

    /// <summary>
    /// The draw order chosen by moveFalse or deleteWay is applied before the fall, and
    /// deleteCharacter pools the character two seconds later.
    /// </summary>
    public void dropCharacter(int sortordering)
    {
        this.audiosource.clip = down;
        this.audiosource.Play();

        gameObject.GetComponent<SpriteRenderer>().sortingOrder = sortordering;
        move_function = move_down_fadeout2;

        StartCoroutine(deleteCharacter());
    }
    public IEnumerator deleteCharacter()
    {
        yield return new WaitForSeconds(2);
        this.deleteComplete();
    }

    /// <summary>
    /// reset sets move_dest, which move_none then replaces so the pooled object stays still.
    /// </summary>
    public void deleteComplete()
    {
        this.reset();
        move_function = move_none;
        ObjectPool.current.PoolObject(gameObject);
    }
}
