/*
 * A lazily created singleton component that records progress in SerializeData under keys built
 * from ReachType names. The guide and opening-movie flags count as set when their key exists.
 * Per-character best scores and the shuttle count are stored as integer strings.
 */
using UnityEngine;

public class GameReach : MonoBehaviour
{
    private enum ReachType
    {
        Game_Guide,
        Movie_Start,
        CompleteGame,
        Shuttle
    }


    private static GameReach _instance;
    public static GameReach instance
    {
        get
        {
            // First access creates a new "GameReach" GameObject to host the component.
            if (_instance == null)
            {
                GameObject go = new GameObject("GameReach");
                _instance = go.AddComponent<GameReach>();
            }

            return _instance;
        }
    }

    public bool isCompleteGuide()
    {
        // Only the key's presence is checked; its stored value is not read.
        return SerializeData.instance.hasKey(ReachType.Game_Guide.ToString());
    }

    public void CompleteGameGuide()
    {
        SerializeData.instance.SaveReach(ReachType.Game_Guide.ToString());
    }

    public bool isComplteMovie_Start()
    {
        return SerializeData.instance.hasKey(ReachType.Movie_Start.ToString());
    }

    public void CompleteMovie_Start()
    {
        SerializeData.instance.SaveReach(ReachType.Movie_Start.ToString());
    }

    public void Clear()
    {
        // Clears just the two flags; scores and the shuttle count are kept.
        SerializeData.instance.ClearKey(ReachType.Movie_Start.ToString());
        SerializeData.instance.ClearKey(ReachType.Game_Guide.ToString());
    }

    public void CompleteGame(int chaId,int score)
    {
        // Example: chaId 3 gives the key "CompleteGame_3".
        string key = ReachType.CompleteGame + "_" + chaId;
        if (SerializeData.instance.hasKey(key))
        {
            int lastScore = int.Parse(SerializeData.instance.GetValue(key));
            // Only a higher score is written. With 50 stored, a score of 40 is ignored and 60
            // replaces it. A stored value that is not an integer makes int.Parse throw.
            if (lastScore >= score)
            {
                return;
            }
        }

        SerializeData.instance.SaveReach(key, score.ToString());
    }

    public int GetShuttleCount()
    {
        string key = ReachType.Shuttle.ToString();
        if (!SerializeData.instance.hasKey(key))
        {
            // The first read seeds the count with 5.
            SerializeData.instance.SaveReach(ReachType.Shuttle.ToString(), "5");
        }

        return int.Parse(SerializeData.instance.GetValue(key));
    }

    public void AddShuttle(int count = 1)
    {
        // Example: on first use, AddShuttle(2) stores 7; a negative count lowers the total.
        int v = GetShuttleCount() + count;
        SerializeData.instance.SaveReach(ReachType.Shuttle.ToString(), v.ToString());
    }


}
