/*
 * Names twelve event kinds as enum values, numbered zero to eleven in declaration order.
 */
using UnityEngine;

public enum EventEnum
{
    ClickSceneObj,
    ClickSceneCha,
    UseConsumItem,
    ChooseMapPoint,
    ExcuteEvent,
    EndEventDrama,
    ClickAnimal,
    ClickSceneFun,
    ClickExploreReward,
    RefreshMood,
    GuideComplete,
    ChangeLanguage
}
