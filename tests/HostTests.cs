using Xunit;

public class HostTests
{
    [Fact]
    public void EmptySaveStartsTheTutorialWithItsNextButton()
    {
        using (var game = new GameHarness(seed: 1))
        {
            Assert.Equal("暗骑士\n「继承暗黑之血者啊。」", game.Text("MainText"));
            Assert.Contains("ButtonNextMessage", game.PressableButtons());
            Assert.DoesNotContain("NormalButton_L", game.PressableButtons());

            Assert.Null(game.Next());
            Assert.Equal("暗骑士\n「这里可不是像你这样的人该来的地方。」", game.Text("MainText"));
        }
    }
}
