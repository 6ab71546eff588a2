using UnityEngine;

/// <summary>
/// The state of the game that BoxMap reads.
/// </summary>
public class GameManager : MonoBehaviour {

    public static GameManager current;

    /// <summary>
    /// True while a run is under way.
    /// </summary>
    public bool isStart;

    int best_point = 0;
    /// <summary>
    /// The best score; makeBox puts the trophy on the tile that equals it.
    /// </summary>
    public int BestPoint
    {
        get { return best_point; }
        set { best_point = value; }
    }

    void Awake()
    {
        current = this;
    }
}
