/// <summary>
/// Chat ids that the code refers to by name.
/// </summary>
public static class Chat
{
    public enum ChatId
    {
        defualt321 = 321,
    }
}
