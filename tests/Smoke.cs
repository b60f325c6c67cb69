using Xunit;

public class Smoke
{
    [Fact]
    public void StartsOnTheMainMenu()
    {
        Player.Start();
        Assert.Equal("main", Player.Scene);
    }
}
