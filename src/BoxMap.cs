/*
 * Builds and scrolls an endless staircase of pooled boxes that a line of characters climbs.
 * makeWay lays an opening run, then addWay keeps appending one or two boxes chosen at random from
 * the last box's type, and makeBox places each box relative to the previous one, sometimes adding
 * a gem or trophy. setForward and setTurn are the two player moves: each compares the lead
 * character's current and next box types, then either makes it fall through moveFalse or extends
 * the path, trims old boxes and collects gems. characterOrdering then advances every remaining
 * character one box, and Update eases this object so the view follows the lead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoxMap : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static BoxMap current;
    private AudioSource audiosource;

    /// <summary>
    /// Boxes made since the last reset; unlike count it is never decremented, so it measures
    /// distance along the path for the trophy check in makeBox.
    /// </summary>
    private int box_count;
    /// <summary>
    /// Characters in line, index 0 being the lead that the player moves; each one holds the box
    /// node it stands on through Character.Node.
    /// </summary>
    public ArrayList characterlist;
    public Dictionary<string, GameObject> dictionary_object;

    public float box_width = 80f;
    /// <summary>
    /// The live path in walking order, oldest box first; makeBox appends to the end and deleteWay
    /// removes from the front.
    /// </summary>
    LinkedList<GameObject> boxlist;
    /// <summary>
    /// Boxes currently in boxlist: makeBox adds one and deleteWay removes one; gems spawn only once
    /// it reaches 10, and addWay adds nothing while it is above 200.
    /// </summary>
    int count = 0;
    public int character_count = 1;

    /// <summary>
    /// Gems and trophies collected this run; collectingGem increments it and reset zeroes it.
    /// </summary>
    int gem_count = 0;
    public int GemCount
    {
        get { return gem_count; }
        set { gem_count = value; }
    }
    /// <summary>
    /// The lists are created on every instance, including a duplicate, because Destroy only takes
    /// effect later and the rest of Awake still runs.
    /// </summary>
    void Awake()
    {
        // destroy self
        if (current == null)
        {
            current = this;
        }
        else
        {
            Destroy(gameObject);
        }

        boxlist = new LinkedList<GameObject>();
        characterlist = new ArrayList();
    }
    /// <summary>
    /// Caches the pool's prefab table, so ObjectPool.current must already be set when Start runs.
    /// </summary>
    void Start()
    {
        dictionary_object = ObjectPool.current.dictionary_objects;
    }
    /// <summary>
    /// Target local position that Update eases toward; Move sets it, but Update overwrites it every
    /// frame once the lead has four boxes ahead.
    /// </summary>
    Vector3 dest;

    void Update()
    {
        if (characterlist == null)
        {
            return;
        }
        if(characterlist.Count <= 0)
        {
            return;
        }

        // Looks four nodes past the lead's box and skips this frame if the path ends before that.
        GameObject character = characterlist[0] as GameObject;
        Character character_script = character.GetComponent<Character>();

        LinkedListNode<GameObject> node = character_script.Node;
        for(int i = 0; i < 4; i++)
        {
            if(node == null)
            {
                return;
            }
            node = node.Next;
        }
        if (node == null)
        {
            return;
        }

        GameObject next_box = node.Value;
        Vector3 next_pos = next_box.transform.localPosition;
        // Negating the box's local position moves this parent so that box lands three units below
        // the origin, given an unscaled, unrotated parent.
        dest.x = -next_pos.x;
        dest.y = -next_pos.y - 3;

        Vector3 current_pos = this.transform.localPosition;

        // Each axis moves by dt times its remaining gap, an exponential ease: with a gap of 100
        // and dt 0.02 it moves 2 units, then 1.96 the next frame. The snap branch fires only when
        // dt is at least 1 or the gap is 0.
        float dt = Time.deltaTime;
        float gap_x = Mathf.Abs(dest.x - current_pos.x);
        float gap_y = Mathf.Abs(dest.y - current_pos.y);

        if (Mathf.Abs(dt * gap_x) >= Mathf.Abs(dest.x - current_pos.x))
        {
            current_pos.x = dest.x;
        }
        else
        {
            if (current_pos.x < dest.x)
            {
                current_pos.x += dt * gap_x;
            }
            else
            {
                current_pos.x -= dt * gap_x;
            }
        }

        if (Mathf.Abs(dt * gap_y) >= Mathf.Abs(dest.y - current_pos.y))
        {
            current_pos.y = dest.y;
        }
        else
        {
            if (current_pos.y < dest.y)
            {
                current_pos.y += dt * gap_y;
            }
            else
            {
                current_pos.y -= dt * gap_y;
            }
        }
        this.transform.localPosition = current_pos;
    }

    /// <summary>
    /// The target holds only until Update recomputes it from the lead character.
    /// </summary>
    public void Move(Vector3 dest)
    {
        this.dest = dest;
    }
	/// <summary>
	/// Appends to boxlist, so a fresh path needs reset first. It lays 15 boxes, then 25 addWay
	/// calls adding one or two boxes each, giving 40 to 65 boxes before the characters are placed.
	/// </summary>
	public void makeWay(string character_name)
    {
        // The 15 starting boxes all use the 15 degree "normal" step with type 1, giving a straight
        // opening run.
        float tile_width_15 = box_width * Mathf.Cos(Mathf.Deg2Rad * 15);
        float tile_height_15 = box_width * Mathf.Sin(Mathf.Deg2Rad * 15);

        // With box_width 80 each step is about 77.3 right and 20.7 up.
        for (int i=0; i<15; i++)
        {
            makeBox(tile_width_15, tile_height_15, 1);
        }

        for (int i = 0; i < 25; i++)
        {
            addWay();
        }
        makeAllCharacter(character_name);
    }

    /// <summary>
    /// Starts at the sixth box (index 5) and places each further character one box behind, so the
    /// lead is furthest along; characterOrdering then moves everyone one box forward, leaving the
    /// lead on index 6.
    /// </summary>
    public void makeAllCharacter(string character_name)
    {
        LinkedListNode<GameObject> temp = boxlist.First;
        for (int i = 0; i < 5; i++)
        {
            temp = temp.Next;
        }

        for (int i = 0; i < character_count; i++)
        {
            makeCharacter(temp, character_name); 
            temp = temp.Previous;
        }

        characterOrdering();
    }

    /// <summary>
    /// Places a pooled box at (tile_width, tile_height) from the last box, or from the origin for
    /// the first, and records type so moves can compare neighbouring boxes.
    /// </summary>
    public void makeBox(float tile_width, float tile_height, int type)
    {
        GameObject prefab = ObjectPool.current.dictionary_objects["Box"];

        GameObject newbox = ObjectPool.current.GetObject(prefab);
        GameObject backbox = null;
        newbox.transform.SetParent(this.transform);
        newbox.SetActive(true);

        Vector3 backpos = newbox.transform.localPosition;
        if (boxlist.Count == 0)
        {
            backpos.x = tile_width;
            backpos.y = tile_height;
        }
        else
        {
            backbox = boxlist.Last.Value;
            Vector3 pos = backbox.transform.localPosition;
            backpos.x = pos.x + tile_width;
            backpos.y = pos.y + tile_height;
        }
        newbox.transform.localPosition = backpos;
        if(backbox != null)
        {
            SpriteRenderer backbox_render = backbox.GetComponent<SpriteRenderer>();
            SpriteRenderer newbox_render = newbox.GetComponent<SpriteRenderer>();

            // A downward step (type 2) draws one order above the box before it, any other step one
            // below, so boxes further up the screen draw behind.
            if (type == 2)
            {
                newbox_render.sortingOrder = backbox_render.sortingOrder + 1;
            }
            else
            {
                newbox_render.sortingOrder = backbox_render.sortingOrder - 1;
            }            
        }

        Box box_script = newbox.GetComponent<Box>();
        // Clears any gem reference left from earlier use of this pooled box before reset.
        box_script.Gem = null;
        box_script.Type = type;

        box_script.reset();

        boxlist.AddLast(newbox);
        count++;
        box_count++;

        // The trophy goes on the box where box_count - 7 equals the best score: with BestPoint 30
        // that is the 37th box since reset. Otherwise, once count is at least 10, a box gets a gem
        // only when Random.Range(0, 20) returns 18 or 19, a 10% chance.
        if (box_count - 7 > 0 && box_count-7 == GameManager.current.BestPoint)
        {
            makeTrophy(newbox, "Trophy");
        }
        else if (count >= 10)
        {
            int rand = Random.Range(0, 20);
            if (rand < 18)
            {
                return;
            }
            makeGem(newbox, "Gem");
        }
    }

    /// <summary>
    /// Takes a character from the pool, using the Penguin prefab for an unknown name, appends it to
    /// characterlist and sets it two thirds of its renderer height above the box's world position.
    /// </summary>
    void makeCharacter(LinkedListNode<GameObject> t_node, string character_name)
    {
        if(t_node == null)
        {
            return;
        }

        GameObject prefab = null;
        if(ObjectPool.current.dictionary_objects.ContainsKey(character_name) == true)
        {
            prefab = ObjectPool.current.dictionary_objects[character_name];
        }
        else
        {
            prefab = ObjectPool.current.dictionary_objects["Penguin"];
        }

        GameObject newobject = ObjectPool.current.GetObject(prefab);
        Character character = newobject.GetComponent<Character>();
        character.reset();
        characterlist.Add(newobject);

        Vector3 pos = t_node.Value.transform.position;
        pos.y += newobject.GetComponent<Renderer>().bounds.size.y / 3 * 2;
        newobject.transform.position = pos;
        newobject.transform.SetParent(this.transform);
        newobject.SetActive(true);

        // Node is assigned after reset, which clears it; characterOrdering and the move methods
        // read it.
        character.Node = t_node;
        character.Move(pos);        
    }

    /// <summary>
    /// Does nothing if the box already holds a gem. The gem sits two thirds of its height above the
    /// box and two sorting orders above it, so it draws in front.
    /// </summary>
    void makeGem(GameObject box, string gem_name)
    {
        if(box == null)
        {
            return;
        }

        Box box_script = box.GetComponent<Box>();
        if (box_script.Gem != null)
        {
            return;
        }
        GameObject prefab = null;
        if (ObjectPool.current.dictionary_objects.ContainsKey(gem_name) == true)
        {
            prefab = ObjectPool.current.dictionary_objects[gem_name];
        }
        else
        {
            prefab = ObjectPool.current.dictionary_objects["Gem"];
        }

        GameObject newobject = ObjectPool.current.GetObject(prefab);
        newobject.SetActive(true);

        Gem gem = newobject.GetComponent<Gem>();
        gem.reset();

        box_script.Gem = newobject;
        Vector3 pos = box.transform.position;
        pos.y += newobject.GetComponent<Renderer>().bounds.size.y / 3 * 2;

        newobject.transform.position = pos;
        newobject.transform.SetParent(this.transform);

        SpriteRenderer gem_sprite = newobject.GetComponent<SpriteRenderer>();
        SpriteRenderer box_sprite = box.GetComponent<SpriteRenderer>();

        gem_sprite.sortingOrder = box_sprite.sortingOrder + 2;
    }

    /// <summary>
    /// Works like makeGem with the Trophy prefab, but sets Box.Gem without checking for an existing
    /// one and activates the object only after placing it.
    /// </summary>
    void makeTrophy(GameObject box, string gem_name)
    {
        if (box == null)
        {
            return;
        }

        GameObject prefab = null;
        if (ObjectPool.current.dictionary_objects.ContainsKey(gem_name) == true)
        {
            prefab = ObjectPool.current.dictionary_objects[gem_name];
        }
        else
        {
            prefab = ObjectPool.current.dictionary_objects["Trophy"];
        }

        GameObject newobject = ObjectPool.current.GetObject(prefab);
        Gem gem = newobject.GetComponent<Gem>();
        gem.reset();
        Box box_script = box.GetComponent<Box>();
        box_script.Gem = newobject;

        Vector3 pos = box.transform.position;
        pos.y += newobject.GetComponent<Renderer>().bounds.size.y / 3 * 2;

        newobject.transform.position = pos;
        newobject.transform.SetParent(this.transform);
        newobject.SetActive(true);

        SpriteRenderer gem_sprite = newobject.GetComponent<SpriteRenderer>();
        SpriteRenderer box_sprite = box.GetComponent<SpriteRenderer>();

        gem_sprite.sortingOrder = box_sprite.sortingOrder + 2;
    }

    /// <summary>
    /// Extends the path from the last box's type. With box_width 80, type 0 steps about 62.4 left
    /// and 36 up, type 1 about 77.3 right and 20.7 up, and type 2 about 62.4 right and 36 down.
    /// Type 0 is followed only by 0 or 1 and type 2 only by 1 or 2, so the path never switches
    /// directly between 0 and 2.
    /// </summary>
    void addWay()
    {
        if(count > 200)
        {
            return;
        }
        GameObject box = boxlist.Last.Value;
        Box box_script = box.GetComponent<Box>();

        //easy
        float tile_width_30 = box_width * Mathf.Cos(Mathf.Deg2Rad * 30) * 0.9f;
        float tile_height_30 = box_width * Mathf.Sin(Mathf.Deg2Rad * 30) * 0.9f;

        //normal
        float tile_width_15 = box_width * Mathf.Cos(Mathf.Deg2Rad * 15);
        float tile_height_15 = box_width * Mathf.Sin(Mathf.Deg2Rad * 15);

        if (box_script.Type == 0) //now is easy
        {
            int rand_type = Random.Range(0, 2);
            if(rand_type == 0)
            {
                makeBox(-tile_width_30, tile_height_30, rand_type);
            }
            else if(rand_type == 1)
            {
                makeBox(tile_width_15, tile_height_15, rand_type);

                int rand_type2 = Random.Range(0, 2);
                if (rand_type2 == 0)
                {
                    makeBox(-tile_width_30, tile_height_30, rand_type2);
                }
                else
                {
                    makeBox(tile_width_15, tile_height_15, rand_type2);
                }
            }            
        }
        else if(box_script.Type == 1) // now is normal
        {
            int rand_type = Random.Range(0, 3);
            if (rand_type == 0)
            {
                makeBox(-tile_width_30, tile_height_30, rand_type);
            }
            else if (rand_type == 1)
            {
                // Two type 1 boxes in a row give a longer straight stretch.
                makeBox(tile_width_15, tile_height_15, rand_type);
                makeBox(tile_width_15, tile_height_15, rand_type);
            }
            else if (rand_type == 2)
            {
                makeBox(tile_width_30, -tile_height_30, rand_type);
            }
        }
        else if (box_script.Type == 2) //now is hard
        {
            int rand_type = Random.Range(1, 3);
            if(rand_type == 1)
            {
                makeBox(tile_width_15, tile_height_15, rand_type);

                int rand_type2 = Random.Range(1, 3);
                if (rand_type2 == 1)
                {
                    makeBox(tile_width_15, tile_height_15, rand_type2);
                }
                else
                {
                    makeBox(tile_width_30, -tile_height_30, rand_type2);
                }
            }
            else if (rand_type == 2)
            {
                makeBox(tile_width_30, -tile_height_30, rand_type);
            }
        }
    }

    /// <summary>
    /// Removes the oldest box, sending its gem back to the pool and dropping the box. If the lead
    /// stood on it, that character falls and leaves the list. Returns false when a character fell
    /// during a started game or when no characters remain, true otherwise.
    /// </summary>
    public bool deleteWay()
    {
        LinkedListNode<GameObject> box = boxlist.First;
        // if have a gem
        GameObject gem = box.Value.GetComponent<Box>().Gem;
        if (gem != null)
        {
            gem.GetComponent<Gem>().deleteComplete();
            box.Value.GetComponent<Box>().Gem = null;
        }
        boxlist.RemoveFirst();

        // The removed node keeps its Value, so the box is still reachable after RemoveFirst.
        Box box_script = box.Value.GetComponent<Box>();
        box_script.dropBox();

        count--;
        bool check_box_count = false;

        if (characterlist.Count > 0)
        {
            GameObject first_character = characterlist[0] as GameObject;
            Character first_character_script = first_character.GetComponent<Character>();
            if (first_character_script.Node.Value.Equals(box.Value))
            {
                first_character_script.dropCharacter(first_character.GetComponent<SpriteRenderer>().sortingOrder);
                characterlist.Remove(first_character);

                if (GameManager.current.isStart == true)
                {
                    check_box_count = false;
                }
                else
                {
                    check_box_count = true;
                }
            }
            else
            {
                check_box_count = true;
            }
        }
        return check_box_count;
    }

    /// <summary>
    /// Forward keeps the current direction, so it succeeds only when the next box has the same type
    /// as the current one; otherwise the lead falls. On success the path grows, one old box is
    /// trimmed when the lead is past the first four, and any gem on the new box is collected.
    /// Returns the characters left, or 0 if none.
    /// </summary>
    public int setForward()
    {
        GameObject character = characterlist.Count > 0 ? characterlist[0] as GameObject : null;
        if(character == null)
        {
            return 0;
        }
        Character character_script = character.GetComponent<Character>();
        character_script.PlaySound(character_script.walk);

        Box current_box = character_script.Node.Value.GetComponent<Box>();

        GameObject new_object = character_script.Node.Next.Value;
        Box new_box = new_object.GetComponent<Box>();

        if (current_box.Type != new_box.Type) //drop
        {
            // StartCoroutine runs moveFalse up to its first yield at once, so the falling
            // character is already out of characterlist and is not advanced by characterOrdering
            // below.
            StartCoroutine(moveFalse(character, true));
        }
        else
        {
            addWay();
            bool check_box_count = this.checkBoxCount();
            if (!check_box_count)
            {
                deleteWay();
            }
            collectingGem(new_object);
        }

        // Advances every character still in the list by one box.
        characterOrdering();

        return characterlist.Count;
    }

    /// <summary>
    /// Mirror of setForward: a turn succeeds only when the next box's type differs from the current
    /// one, and the lead falls otherwise.
    /// </summary>
    public int setTurn()
    {
        GameObject character = characterlist.Count > 0 ? characterlist[0] as GameObject : null;
        if (character == null)
        {
            return 0;
        }
        Character character_script = character.GetComponent<Character>();
        character_script.PlaySound(character_script.walk);

        Box current_box = character_script.Node.Value.GetComponent<Box>();

        GameObject new_object = character_script.Node.Next.Value;
        Box new_box = new_object.GetComponent<Box>();

        if (current_box.Type == new_box.Type) //drop
        {
            StartCoroutine(moveFalse(character, false));
        }
        else
        {
            addWay();
            bool check_box_count = this.checkBoxCount();
            if (!check_box_count)
            {
                deleteWay();
            }
            collectingGem(new_object);
        }

        characterOrdering();
        return characterlist.Count;
    }

    /// <summary>
    /// Moves each character's Node one box forward, places it above that box, shows the sprite for
    /// the box's type and draws it two orders above the box. Every character must have a next node.
    /// </summary>
    void characterOrdering()
    {
        foreach (GameObject character in characterlist)
        {
            Character character_script = character.GetComponent<Character>();
            LinkedListNode<GameObject> temp = character_script.Node.Next;
            character_script.Node = temp;

            GameObject nextbox = temp.Value;
            Vector3 nextbox_pos = nextbox.transform.localPosition;
            nextbox_pos.y += character.GetComponent<Renderer>().bounds.size.y / 3 * 2;
            character_script.Move(nextbox_pos);

            Box box_script = nextbox.GetComponent<Box>();
            character_script.setState(box_script.Type);

            SpriteRenderer nextbox_sprite = nextbox.GetComponent<SpriteRenderer>();
            SpriteRenderer character_sprite = character.GetComponent<SpriteRenderer>();
            character_sprite.sortingOrder = nextbox_sprite.sortingOrder + 2;
        }
    }

    /// <summary>
    /// Takes the character out of play at once, clears its Node and moves it one step off the path.
    /// Forward repeats its current box's step; a turn takes the type 1 step from types 0 and 2 and
    /// the type 2 step from type 1. A downward step leaves the drop order unchanged or one lower,
    /// while other steps drop three below the original order, behind the boxes; the drop starts
    /// after 0.3 seconds.
    /// </summary>
    IEnumerator moveFalse(GameObject character, bool forward)
    {
        //easy
        float tile_width_30 = box_width * Mathf.Cos(Mathf.Deg2Rad * 30) * 0.9f;
        float tile_height_30 = box_width * Mathf.Sin(Mathf.Deg2Rad * 30) * 0.9f;

        //normal
        float tile_width_15 = box_width * Mathf.Cos(Mathf.Deg2Rad * 15);
        float tile_height_15 = box_width * Mathf.Sin(Mathf.Deg2Rad * 15);

        characterlist.Remove(character);
        Character character_script = character.GetComponent<Character>();
        SpriteRenderer character_sprite = character.GetComponent<SpriteRenderer>();

        Box box_script = character_script.Node.Value.GetComponent<Box>();
        character_script.Node = null;

        Vector3 new_pos = character.transform.localPosition;

        int sortordering = 0;

        if (forward)
        {
            if (box_script.Type == 0)
            {
                new_pos.x -= tile_width_30;
                new_pos.y += tile_height_30;
                character_script.Move(new_pos);
                character_sprite.sortingOrder -= 1;
                sortordering = character_sprite.sortingOrder - 2;
            }
            else if (box_script.Type == 1)
            {
                new_pos.x += tile_width_15;
                new_pos.y += tile_height_15;
                character_script.Move(new_pos);
                character_sprite.sortingOrder -= 1;
                sortordering = character_sprite.sortingOrder - 2;
            }
            else if (box_script.Type == 2)
            {
                new_pos.x += tile_width_30;
                new_pos.y -= tile_height_30;
                character_script.Move(new_pos);
                sortordering = character_sprite.sortingOrder;
            }
        }
        else
        {
            if (box_script.Type == 0)
            {
                new_pos.x += tile_width_15;
                new_pos.y += tile_height_15;
                character_script.setState(1);
                character_script.Move(new_pos);
                character_sprite.sortingOrder -= 1;
                sortordering = character_sprite.sortingOrder - 2;
            }
            else if (box_script.Type == 1)
            {
                new_pos.x += tile_width_30;
                new_pos.y -= tile_height_30;
                character_script.setState(2);
                character_script.Move(new_pos);
                character_sprite.sortingOrder -= 1;
                sortordering = character_sprite.sortingOrder;
            }
            else if (box_script.Type == 2)
            {
                new_pos.x += tile_width_15;
                new_pos.y += tile_height_15;
                character_script.setState(1);
                character_script.Move(new_pos);
                character_sprite.sortingOrder -= 1;
                sortordering = character_sprite.sortingOrder - 2;
            }
        }        

        yield return new WaitForSeconds(0.3f);
        character_script.dropCharacter(sortordering);
    }

    /// <summary>
    /// True when the lead stands on one of the first four boxes. Needs at least one character and a
    /// path of four boxes.
    /// </summary>
    bool checkBoxCount()
    {
        GameObject first_character = characterlist[0] as GameObject;

        LinkedListNode<GameObject> box = boxlist.First;
        for (int i = 0; i < 4; i++){
            if (box.Value.Equals(first_character.GetComponent<Character>().Node.Value))
            {
                return true;
            }
            box = box.Next;
        }
        return false;
    }

    /// <summary>
    /// Returns every character, box and gem to the pool and zeroes the counters so makeWay can
    /// build a new path.
    /// </summary>
    public void reset()
    {
        while (this.characterlist.Count > 0) {
            GameObject character = characterlist[0] as GameObject;
            Character script = character.GetComponent<Character>();

            script.deleteComplete();
            characterlist.Remove(character);
        }
        while (boxlist.Count > 0)
        {
            GameObject obj = this.boxlist.First.Value;
            Box box = obj.GetComponent<Box>();
            this.boxlist.RemoveFirst();
            // A gem or trophy still on the box goes back to the pool with it.
            if (box.Gem != null)
            {
                box.Gem.GetComponent<Gem>().deleteComplete();
            }
            box.deleteComplete();
        }
        gem_count = 0;
        box_count = 0;
        count = 0;
    }

    /// <summary>
    /// Collects the gem or trophy on the box the lead just reached; an inactive one is left on the
    /// box and not counted.
    /// </summary>
    void collectingGem(GameObject box)
    {
        Box box_script = box.GetComponent<Box>();
        if (box_script.Gem != null)
        {
            if (box_script.Gem.activeSelf == false) return;
            Gem gem = box_script.Gem.GetComponent<Gem>();
            box_script.Gem = null;

            gem.eatGem();
            gem_count += 1;
        }
    }
}
