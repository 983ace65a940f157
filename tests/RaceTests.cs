using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RaceTests
{
    [Fact]
    public void RaceStartsWithKartsOnTheGridAndCountsDown()
    {
        Game.Start();
        GameController.GameMode = GameController.GameModes.VSRace;
        GameController.MasterGC.InitializeRacers(1, true, 1);
        GameController.MasterGC.GoToScene(4);
        Host.Run(1.2f);
        Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("Edwin Speedway", GameController.trackName);
        Assert.Equal(8, GameObject.FindGameObjectsWithTag("Kart").Length);
        Host.Run(15);
        Assert.True(Game.Kart(0).racing);
    }
}
