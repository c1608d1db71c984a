using Xunit;

public class SmokeTest
{
    [Fact]
    public void TapsLowerTheEnemyHp()
    {
        using (var game = new TestGame())
        {
            decimal before = EnemyManager.Instance.GetHp();
            game.Run("tap 5");
            Assert.True(EnemyManager.Instance.GetHp() < before);
        }
    }
}
