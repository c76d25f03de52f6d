/// <summary>
/// The day's weather, started with the new day by GameManager.InitWeather. eventPars names the
/// scene effect (RainSEffect, SnowLEffect...) and, after a comma, the percent chance that a worker
/// at a collect desk falls sick at the hour's weather check (TemperatureManager.CheckWeatherEvent).
/// The row's result, such as its temperature change, applies after the warning, once, when its day
/// starts; a continue finds the effect already the user's and restores only the effect and the odds.
/// </summary>
public class WeatherEvent : DayLogicEvent
{
    public WeatherEvent(DayEventData data) : base(data)
    {
    }

    public override void OnStartEvent()
    {
        string[] pars = data.eventPars.Split(',');
        bool isDayStart = GameManager.instance.user.weatherEffect != pars[0];
        SceneEffectMangager.instance.PlayWeatherEffect(pars[0]);
        if (pars.Length > 1)
        {
            GameManager.instance.temperature.sickWeatherDic[pars[0]] = int.Parse(pars[1]);
        }
        if (isDayStart)
        {
            base.OnStartEvent();
            RunWithoutObject();
        }
    }
}
