// The start: does the engine's part for the game's scenes, then reads typed commands.
public static class Program
{
    public static void Main(string[] args)
    {
    }
}
