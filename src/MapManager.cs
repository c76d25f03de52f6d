/*
 * Holds the map's points and answers queries about them: lookup by id, how many fit a given desk,
 * and the nearest free point. ShowMap activates the map and lets each point decide its own
 * visibility for the desk being placed.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapManager : MonoBehaviour
{
    public List<MapPoint> pointList = new List<MapPoint>();

    public enum EditorMode
    {
        Enable = 1,
        Rooom = 2,
    }

    /// <summary>
    /// Linear search that returns the first point with a matching id, or null.
    /// </summary>
    public MapPoint GetMapPoint(int id)
    {
        foreach (MapPoint point in pointList)
        {
            if (id == point.mapPointId)
            {
                return point;
            }
        }
        return null;
    }

    public void ShowMap(int deskId)
    {
        gameObject.SetActive(true);
        foreach (MapPoint item in pointList)
        {
            // Each point hides itself if it refuses this desk id or the chosen character cannot
            // use it.
            item.RefreshDesk(deskId);
        }
    }

    /// <summary>
    /// Uses the same test as ShowMap, so the count equals the number of points ShowMap would leave
    /// visible.
    /// </summary>
    public int RightMapPointCount(int deskId)
    {
        int count = 0;
        foreach (MapPoint item in pointList)
        {
            if (item.isRight(deskId))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns the idle point nearest to v3, keeping the earlier point on ties, or null when no
    /// point is idle.
    /// </summary>
    public MapPoint SortDistance(Vector3 v3)
    {
        MapPoint point = null;
        foreach (MapPoint item in pointList)
        {
            if (!item.isIdlePoint)
            {
                continue;
            }
            if (point == null)
            {
                point = item;
            }
            else
            {
                if (Vector3.Distance(v3, item.transform.position) < Vector3.Distance(v3, point.transform.position))
                {
                    point = item;
                }
            }
        }
        return point;
    }

    public void HideMap()
    {
        gameObject.SetActive(false);
    }
}
