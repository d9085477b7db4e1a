// The host's part of the game: the scenes "Entry", "StartGarage" and "Level" are not written as
// Unity scene files here, so these builders make their objects, as Unity's scene loader would.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Register passes these names to Host.RegisterScene, and a request for any other name throws
    /// ArgumentException, so the loading code must ask for exactly these (the garage scene is
    /// "StartGarage").
    /// </summary>
    public const string Entry = "Entry", Garage = "StartGarage", Level = "Level";

    /// <summary>Traffic cars in the right lane (same way as the bike) and the left, opposite lane.</summary>
    public const float RightLaneX = 3.0f, OppositeLaneX = -2.5f;

    /// <summary>
    /// Must run before the first scene is requested. Calling it again only replaces each builder,
    /// because Host keeps them in a dictionary by name.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene(Entry, BuildEntry);
        Host.RegisterScene(Garage, BuildGarage);
        Host.RegisterScene(Level, BuildLevel);
    }

    /// <summary>
    /// The child is parented without keeping its world position, so its local origin puts it
    /// exactly on its parent's position.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static void BuildEntry()
    {
        new GameObject("Bootstrap").AddComponent<Bootstrap>().globalTrans = Resources.Load<Transform>("Global");
    }

    static void BuildGarage()
    {
        var effectCamera = new GameObject("EffectCamera") { tag = "EffectCamera" };
        effectCamera.AddComponent<Camera>();
        effectCamera.AddComponent<Xophiix.DeformVignette>().enabled = false;
        new GameObject("bike_Scroll").AddComponent<ScrollRect>();
        new GameObject("MainPanel").AddComponent<MainPanel>();
        new GameObject("GarageInfos").AddComponent<GarageInfos>();
        var garagePanel = new GameObject("GaragePanel");
        garagePanel.AddComponent<AnimationTools>();
        // Host fills null serialized Object references before any Awake while it builds a scene.
        // If these fields are serialized, each array's three empty slots therefore get placeholder
        // children such as attrBars0 to attrBars2, unless something sets them here.
        GaragePanel garage = garagePanel.AddComponent<GaragePanel>();
        garage.lockPanel = Child(garagePanel, "lockPanel");
        garage.btnBuy = Child(garage.lockPanel, "btnBuy");
        garage.attrBars = new UIEnergyBar[3];
        garage.upgradeItems = new VehicleUpgradeItem[3];
        garage.typeHighLight = new GameObject[3];
        // Shown only inside the garage's guides.
        garage.guideUpAttribute = Child(garagePanel, "guideUpAttribute");
        garage.guideBuyMotor = Child(garagePanel, "guideBuyMotor");
        garage.guideChangeGarageType = Child(garagePanel, "guideChangeGarageType");
        garage.ignoreEventBg = Child(garagePanel, "ignoreEventBg");
        // These are deactivated during the build, before Host wakes the scene's components. Any
        // component placed under them gets no Awake or OnEnable until it is shown.
        foreach (GameObject guide in new[] { garage.guideUpAttribute, garage.guideBuyMotor, garage.guideChangeGarageType, garage.ignoreEventBg })
        {
            guide.SetActive(false);
        }
    }

    static void BuildLevel()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraShaker>();
        camera.transform.position = new Vector3(0f, 2.5f, -5f);

        var bike = new GameObject("Bike");
        bike.transform.position = new Vector3(1.5f, 0f, 0f);
        BikeControlEx control = bike.AddComponent<BikeControlEx>();
        bike.AddComponent<CameraControl>();
        // The bike's box reaches frontLength (7) ahead, as BikeControlEx reckons its contacts.
        BoxCollider box = bike.AddComponent<BoxCollider>();
        // A center of 3 and a depth of 8 make the box span z = -1 to z = 7 in the bike's space,
        // because 3 + 8 / 2 = 7 is the front edge.
        box.center = new Vector3(0f, 0f, 3f);
        box.size = new Vector3(0.8f, 1.5f, 8f);
        GameObject steer = Child(bike, "bikeSteer");
        steer.AddComponent<MeshRenderer>();
        control.bikeSteer = steer.transform;
        GameObject hand = Child(bike, "handAnimation");
        control.handAnimation = hand.AddComponent<AnimationTools>();
        Child(hand, "hand").AddComponent<SkinnedMeshRenderer>();
        control.spotLight = Child(bike, "spotLight");
        control.dashboardlight = Child(bike, "dashboardlight");
        Child(bike, "i4_german").AddComponent<RealisticEngineSound_mobile>();
        control.analogSpeedIndicatorMaxAngle = 240f;
        control.analogRpmIndicatorMaxAngle = 240f;

        // The first car stands in the right lane, where a new player starts: the tutorial's model car.
        for (int i = 0; i < 24; i++)
        {
            // Every third car (i = 2, 5, 8, ...) drives in the opposite lane, which gives 8 of the
            // 24 cars; the other 16 share the bike's lane.
            bool opposite = i % 3 == 2;
            var car = new GameObject("Car" + i);
            // Cars are spaced 90 apart along z, from 30 for Car0 to 30 + 23 * 90 = 2100 for Car23.
            car.transform.position = new Vector3(opposite ? OppositeLaneX : RightLaneX, 0f, 30f + i * 90f);
            VehicleObject vehicle = car.AddComponent<VehicleObject>();
            vehicle.isOnOppositeLane = opposite;
            // Car0 stands still, and the rest cycle through 6 to 9 by i % 4: for example, Car1
            // gets 7, Car3 gets 9 and Car4 gets 6.
            vehicle.curSpeed = i == 0 ? 0f : 6f + i % 4;
            car.AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.5f, 4.5f);
        }
        for (int i = 0; i < 30; i++)
        {
            var coin = new GameObject("Coin" + i) { tag = "Coin" };
            // Coins sit at x = 1, every 50 along z, from 60 to 60 + 29 * 50 = 1510, and each has a
            // box collider of default size.
            coin.transform.position = new Vector3(1f, 0f, 60f + i * 50f);
            coin.AddComponent<BoxCollider>();
        }
    }
}
