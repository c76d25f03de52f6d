/*
 * Spawns at most one wandering animal at a time and builds its route. OnStartDayAction is gated by
 * RandomHit(0.125f) and by no animal existing. CreateAnimal loads the prefab, attaches an
 * AnimalController and hands it a route. The controller's completion callback clears
 * currentAnimal, so a later call can spawn again.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimalManager : MonoBehaviour
{
    private static AnimalManager _instance;

    public static AnimalManager instance
    {
        get
        {
            if (_instance == null)
            {
                var obj = new GameObject("AnimalManager");
                _instance = obj.AddComponent<AnimalManager>();
            }

            return _instance;
        }
    }

    public enum AnimalType
    {
        cat =1,
        dog,miludeer,racoon,squirrel,monkey
    }

    public AnimalController currentAnimal;

    public void OnStartDayAction()
    {
        if (Common.RandomHit(0.125f)) 
        {
            if(currentAnimal==null)
            {
                // The enum starts at 1 and the integer Random.Range excludes 7, so every value
                // from 1 to 6 is possible.
                AnimalType animalType =  (AnimalType)UnityEngine.Random.Range(1,7);
                currentAnimal = CreateAnimal(animalType);
                currentAnimal.StartMove();
            }
        }
    }

    public AnimalController CreateAnimal(AnimalType type)
    {
        GameObject go = ResourcesManager.LoadGameObject("Prefab/Animal/AM_" + type.ToString());
        go.transform.parent = transform;
        AnimalController controller = go.AddComponent<AnimalController>();
        controller.Init(type,GetRoute());
        controller.SetMoveComplete(ClearAnimal);
        return controller;
    }

    void ClearAnimal()
    {
        currentAnimal = null;
    }

    public void Clear()
    {
        if(currentAnimal!=null)
            currentAnimal.Clear();
        ClearAnimal();
    }


    public List<Vector3> GetRoute()
    {
        List<Vector3> list = new List<Vector3>();

        // A route is one random start point, every point of one of four lines in order, then one
        // random end point; a line of 3 points gives 5 waypoints.
        list.Add(DotManager.Instance.animalPosDic["S"][UnityEngine.Random.Range(0, DotManager.Instance.animalPosDic["S"].Count)]);

        int line = UnityEngine.Random.Range(0, 4);
        if (line == 0)
            list.AddRange(DotManager.Instance.animalPosDic["LA"]);
        else if (line == 1)
            list.AddRange(DotManager.Instance.animalPosDic["LB"]);
        else if (line == 2)
            list.AddRange(DotManager.Instance.animalPosDic["LC"]);
        else
            list.AddRange(DotManager.Instance.animalPosDic["LD"]);

        list.Add(DotManager.Instance.animalPosDic["E"][UnityEngine.Random.Range(0, DotManager.Instance.animalPosDic["E"].Count)]);

        return list;
    }

}
