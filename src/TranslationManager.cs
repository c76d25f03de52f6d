/// <summary>
/// The language choice of the settings page, and the first step of the boot: Init loads the data
/// tables in GameManager.language and then sets up the views.
/// </summary>
public class TranslationManager
{
    /// <summary>
    /// The choices of the settings page; NONE is "not chosen" and maps to no game language.
    /// </summary>
    public enum LanguageType
    {
        NONE,
        English,
        SimplifiedChinese,
        TraditionalChinese,
    }

    private static TranslationManager _instance;

    public static TranslationManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TranslationManager();
            }
            return _instance;
        }
    }

    public LanguageType currentLanguageType { get; private set; }

    /// <summary>
    /// Takes the language GameManager.Awake chose, loads every shared table in it, then loads and
    /// registers the views, which need those tables.
    /// </summary>
    public void Init()
    {
        currentLanguageType = ToChoice(GameManager.language);
        GameDataManager.instance.init();
        UIController.instance.Init();
    }

    /// <summary>
    /// Saves the choice, switches the game's language, reloads the language tables and refreshes
    /// the views' texts. Choosing NONE only records the choice; the language stays as it is.
    /// </summary>
    public void SetLanguageType(LanguageType type)
    {
        currentLanguageType = type;
        if (type == LanguageType.NONE)
        {
            return;
        }

        global::LanguageType language = ToGame(type);
        SerializeData.instance.SetLanguage(language);
        GameManager.language = language;
        GameDataManager.instance.ReloadLanguageConfig();
        UIController.instance.ResetLanguage();
    }

    static LanguageType ToChoice(global::LanguageType language)
    {
        switch (language)
        {
            case global::LanguageType.zhcn:
                return LanguageType.SimplifiedChinese;
            case global::LanguageType.zhtw:
                return LanguageType.TraditionalChinese;
            default:
                return LanguageType.English;
        }
    }

    static global::LanguageType ToGame(LanguageType type)
    {
        switch (type)
        {
            case LanguageType.SimplifiedChinese:
                return global::LanguageType.zhcn;
            case LanguageType.TraditionalChinese:
                return global::LanguageType.zhtw;
            default:
                return global::LanguageType.en;
        }
    }
}
