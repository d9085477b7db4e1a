using UnityEngine;
using Xunit;
public class SmokeTests
{
    [Fact]
    public void Race_starts()
    {
        BikeControlEx bike = TestGame.Race(2);
        TestGame.ClearRoad();
        bike.gasPressed = true;
        Host.Run(5f);
        Assert.True(bike.speedKmh > 50);
    }
}
