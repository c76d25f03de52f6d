/*
 * Walks one animal object along waypoints, resting at each, and reacts to clicks on it. Each leg
 * is a tween, followed by a randomised rest on a timer that then starts the next leg. A click
 * halts the tween and timers, plays a reaction and resumes the route. After the last point the
 * object is destroyed and the SetMoveComplete callback runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AnimalController : BaseActionController, IEventHandler
{
    /// <summary>
    /// Leg distance is divided by this value to get tween seconds, so each value acts as a speed: a
    /// cat crossing 10 units takes 10 / 5 = 2 seconds, and a racoon takes 10.
    /// </summary>
    public static Dictionary<AnimalManager.AnimalType, float> animalMoveTime = new Dictionary<AnimalManager.AnimalType, float>
    {
        {
            AnimalManager.AnimalType.cat,5
        },
        {
            AnimalManager.AnimalType.dog,3
        },
        {
            AnimalManager.AnimalType.miludeer,2
        },
        {
            AnimalManager.AnimalType.racoon,1
        },
        {
            AnimalManager.AnimalType.squirrel,8
        },
        {
            AnimalManager.AnimalType.monkey,4
        },
    };

    private AudioSource audio;

    public AnimalManager.AnimalType animalType;
    List<Vector3> routeList = new List<Vector3>();
    public int currentPosIndex;
    private Action moveComplete;

    public void SetMoveComplete(Action complete)
    {
        moveComplete = complete;
    }

    public void Init(AnimalManager.AnimalType animalType, List<Vector3> list)
    {
        EventManager.instance.AddEventListener(EventEnum.ClickAnimal, this);
        this.animalType = animalType;
        animation = transform.Find("Model").GetComponent<Animation>();

        // When RandomHit(0.5f) succeeds, the route is copied in reverse order; otherwise the
        // caller's list itself is kept. The route must be non-empty, because the object is placed
        // on its first point.
        if (Common.RandomHit(0.5f))
        {
            for (int i=list.Count;i>0;i--) {
                routeList.Add(list[i - 1]);
            }
        }
        else
        {
            routeList = list;
        }

        transform.position = routeList[0];
    }




    /// <summary>
    /// currentPosIndex starts at 0, which is the spawn point, so the first leg targets point 1.
    /// </summary>
    public void StartMove()
    {
        MoveToNextPos();
    }

    void _MoveToNextPos()
    {
        StartAction(ActionType.moving, true);

        var moveTo = routeList[currentPosIndex];

        float time = Vector3.Distance(transform.position, moveTo) / animalMoveTime[animalType];


        ChangeDirection(moveTo);

        TweenCenter.Move(gameObject, moveTo, time, (obj) =>
         {
             StartAction(ActionType.sit_down, ActionType.idle, null);
             // The rest lasts the idle clip length times a whole number from 3 to 7, because the
             // integer Random.Range excludes its upper bound; a 2 second idle gives 6 to 14
             // seconds.
             Timer.RunTimer(gameObject, () =>
              {
                  StartAction(ActionType.stand_up, ActionType.moving, MoveToNextPos);

              }, GetActionLength(ActionType.idle) * UnityEngine.Random.Range(3, 8));
         });



    }

    void MoveToNextPos()
    {
        currentPosIndex++;
        // Past the last point the object is destroyed before the callback runs, so the owner is
        // notified with the animal already gone.
        if (currentPosIndex >= routeList.Count)
        {
            Clear();
            if (moveComplete != null)
            {
                moveComplete();
            }


            return;
        }

        _MoveToNextPos();
    }

    bool isClicking = false;
    public void OnEvent(EventEnum e, Character character = null, object obj = null)
    {
        if (e == EventEnum.ClickAnimal && obj is GameObject && (GameObject)obj == this.gameObject)
        {
            if (isClicking)
                return;
            this.audio = AudioManager.instance.GetChannel(AudioManager.ChannelID.ANIMAL).PlayOnce("animal_" + animalType.ToString(),0);
            iTween.Stop(gameObject);
            Timer.Stop(gameObject);
            Timer.Stop(animation.gameObject);

            isClicking = true;
            StartAction(ActionType.beiji, ActionType.moving, () =>
            {
                isClicking = false;
                iTween.Resume(gameObject);

                // If the click left the animal more than 1 unit short of its target, the same leg
                // restarts from here; otherwise it counts as arrived and moves on.
                if (Vector3.Distance(transform.position, routeList[currentPosIndex]) > 1)
                {
                    _MoveToNextPos();
                }
                else
                {
                    MoveToNextPos();
                }
            });
        }
    }

    public void Clear()
    {
        iTween.Stop(gameObject);
        Timer.Stop(gameObject);
        EventManager.instance.RemoveEventListener(EventEnum.ClickAnimal, this);
        Destroy(gameObject);
    }
}
