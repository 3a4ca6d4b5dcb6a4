using Xunit;

public class MatchTests
{
    [Fact]
    public void Job06_Shots_SaveCountsOnScoreboard()
    {
        var play = new Play().Match().Run("hit Ball(Clone) Keeper");
        Assert.Equal("1", play.Get<UnityEngine.SpriteRenderer>("Dozen").sprite.name);
    }
}
