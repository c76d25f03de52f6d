using Xunit;

public class BootTests
{
    [Fact]
    public void StartRuns()
    {
        Program.Main(new string[0]);
    }
}
