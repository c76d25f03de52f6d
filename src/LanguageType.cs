/// <summary>
/// The game's language; its name is the suffix of the language tables, e.g. Data/Language_en.
/// </summary>
public enum LanguageType
{
    zhcn,
    zhtw,
    en,
}
