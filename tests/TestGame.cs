// Shared test helpers: each test starts the host afresh on its own save folder and plays the game
// through the scenes the start registers (example/Scenes.cs).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestGame
{
    /// <summary>Resets the host on a save folder (a new empty one by default) and forgets PlayerData.</summary>
    public static string Fresh(string dataDir = null)
    {
        dataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Host.Reset(dataDir);
        typeof(PlayerData).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Billing.BillingService.SetTestPayment(false);
        Scenes.Register();
        return dataDir;
    }

    public static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Step();
    }

    /// <summary>A fresh start through "Entry" (the first boot).</summary>
    public static PlayerData Boot()
    {
        Fresh();
        Load(Scenes.Entry);
        return PlayerData.instance;
    }

    /// <summary>Boots a player past the tutorial on bike 1, runs `setup` on it, and rides into level `group` until the count-down ends.</summary>
    public static BikeControlEx Race(int group, Action<PlayerData> setup = null)
    {
        PlayerData data = Boot();
        data.newBie = false;
        data.Buy(VehicleManager.instance.GetVehicleInfo(1));
        data.curLevel = group;
        setup?.Invoke(data);
        Load(Scenes.Level);
        Assert.True(Host.RunUntil(() => GameStateManager.state == GameState.Running, 10f));
        return BikeControlEx.instance;
    }

    /// <summary>Removes the traffic and coins the level scene places, for rides on an empty road.</summary>
    public static void ClearRoad()
    {
        foreach (VehicleObject car in UnityEngine.Object.FindObjectsOfType<VehicleObject>()) UnityEngine.Object.Destroy(car.gameObject);
        foreach (GameObject coin in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.tag == "Coin").ToArray()) UnityEngine.Object.Destroy(coin);
    }
}
