// The start: plays the host's part (the scene builders in Scenes.cs, the frames, the player's
// touches) and one session as a player would: the boot, the garage, a level ridden with the
// throttle held until the run ends, and the settlement. Each line shows figures the game computed.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    static void Say(string step, string figures) => Console.WriteLine(step.PadRight(14) + figures);

    public static void Main(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene(Scenes.Entry);
        Host.Step();
        PlayerData data = PlayerData.instance;
        Say("boot", "globals " + (LevelManager.instance != null) + ", gold " + data.gold + ", diamonds " + data.diamond
            + ", streak " + data.continueStartDay + ", new player " + data.newBie + ", novice pack flagged " + data.showNovicePackage);

        Entry().OnGarage();
        Host.Run(0.5f);
        GaragePanel garage = GaragePanel.instance;
        for (int i = 0; i < 3; i++)
        {
            Say("garage", "bike " + garage._curId + " " + garage.txtName.text + ": price " + garage.txtPrice.text + ", life "
                + garage.txtLife.text + ", speed bar " + garage.attrBars[0].value + ", owned " + (data.GetBoughtVehicle(garage._curId) != null));
            garage.OnNext();
        }

        garage.BackToEntryScene();
        Host.Step();
        Entry().OnPlay();
        Host.Step();
        Host.RunUntil(() => GameStateManager.state == GameState.Running, 10f);
        LevelInfo level = LevelManager.instance.curLevel;
        Say("level", "group " + level.group + " " + level.levelType + " at " + level.sceneTime + ": " + level.distance + " m in " + level.time + " s");
        Ride(10);
        Say("settlement", "gold paid " + HUD.instance.settlement.totalGold + ", diamonds " + HUD.instance.settlement.missionDiamond
            + ", now gold " + data.gold + " diamonds " + data.diamond + ", exp " + data.playerExp + ", next level " + data.curLevel
            + ", new player " + data.newBie);

        // After a level-up, the window of the bike it unlocks leads to the garage on that bike; else the settlement's garage button.
        UISettlement settlement = HUD.instance.settlement;
        if (settlement.levelupPanel.isIn)
        {
            settlement.HideLevelUPPanel();
        }
        UIShowBikeWnd showBike = UnityEngine.Object.FindObjectOfType<UIShowBikeWnd>();
        if (showBike != null && !data.newBieBuyMotor)
        {
            Say("new bike", showBike.txtName.text + ": price " + showBike.txtPrice.text + ", level " + showBike.txtLevel.text);
            showBike.OnButton();
        }
        else
        {
            settlement.OpenGarage();
        }
        Host.Run(0.5f);
        garage = GaragePanel.instance;
        if (data.newBieBuyMotor)
        {
            garage.OnGuideBuy();
            garage.GuideChangeGaragePanelType();
            garage.OnLevelUp((int)VehicleAttr.Speed);
            Say("guide", "bike " + data.curVehicle.id + " bought, speed level " + data.curVehicle.attrLevel[0] + ", gold " + data.gold
                + ", guide over " + !data.newBieBuyMotor);
        }
        Say("garage", "on bike " + garage._curId + " (models shown " + UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("motors/"))
            + "), gold " + data.gold + ", bikes owned: " + string.Join(",", new[] { 1, 2, 3 }.Where(id => data.GetBoughtVehicle(id) != null)));
    }

    /// <summary>The Entry screen, whose buttons lead to the garage and the level.</summary>
    static Bootstrap Entry() => UnityEngine.Object.FindObjectOfType<Bootstrap>();

    /// <summary>Holds the throttle and keeps to the free lane until the settlement opens, reporting every few seconds.</summary>
    static void Ride(float reportEvery)
    {
        BikeControlEx bike = BikeControlEx.instance;
        HUD hud = HUD.instance;
        bike.gasPressed = true;
        float nextReport = 0;
        while (hud.settlement.txtMission.text == "" && Time.time < 600)
        {
            bike.steerAmount = Mathf.Clamp((1f - bike.posX) * 0.6f, -1f, 1f);
            Host.Step();
            if (hud.gameOverPanel.gameObject.activeSelf)
            {
                Say("revive panel", "lives " + hud.txtGameOverLife.text + ", revive costs " + hud.txtDiamond.text + " diamonds; giving up");
                hud.OnEnd();
            }
            if (Time.time >= nextReport)
            {
                nextReport += reportEvery;
                Say("riding", "speed " + Mathf.CeilToInt(bike.speedKmh) + " km/h, gear " + bike.gearDisplay.text + ", time left "
                    + hud.txtTime.text + " s, distance " + Mathf.RoundToInt(bike.posZ) + " m, overtakes " + hud._totalOverTakeNum
                    + ", coins " + LevelManager.instance.goldCollection);
            }
        }
        Host.Run(4f);
    }
}
