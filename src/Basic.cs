using UnityEngine;

/// <summary>
/// The movement base of what moves on the map. Update runs move_function every frame: move_dest
/// eases toward the point given to Move, move_down_fadeout2 sinks and fades out, move_none holds
/// still.
/// </summary>
public class Basic : MonoBehaviour {

    protected System.Action move_function;
    Vector3 dest;

    void Update()
    {
        move_function();
    }

    public void init()
    {
        dest = transform.localPosition;
        move_function = move_dest;
    }

    public void Move(Vector3 dest)
    {
        this.dest = dest;
    }

    protected void move_dest()
    {
        // Closes a tenth of the gap each frame at 60 fps, so the object eases in.
        float step = Time.deltaTime * 6;
        if (step > 1) step = 1;
        Vector3 pos = transform.localPosition;
        transform.localPosition = pos + (dest - pos) * step;
    }

    protected void move_down_fadeout2()
    {
        // Sinks 60 units a second and fades out within one second.
        Vector3 pos = transform.localPosition;
        pos.y -= Time.deltaTime * 60;
        transform.localPosition = pos;

        Color color = GetComponent<SpriteRenderer>().color;
        color.a -= Time.deltaTime;
        if (color.a < 0) color.a = 0;
        GetComponent<SpriteRenderer>().color = color;
    }

    protected void move_none()
    {
    }
}
