/*
 * Plays the ship and the buoy frame by frame through StandInHost after TableRun.Start. The ship
 * test follows ShipTarget from START through END and NONE back to START. The buoy test compares
 * Boyant's height with the Ocean's wave sampling, then deactivates the ocean.
 */
using LordeTra;
using UnityEngine;
using Xunit;

public class OceanTests
{
    static void Start()
    {
        TableRun.Start(frames: 3);
    }

    [Fact]
    public void AShipReachesItsRandomTargetAndPicksANewOne()
    {
        Start();
        // The ship is created under ShipCanvas, a world-space canvas at z = 100 drawn by
        // ShipCamera, so the camera and canvas must exist first.
        GameObject cam = StandInHost.Create("ShipCamera", new[] { "Camera" }, null);
        GameObject canvas = StandInHost.Create("ShipCanvas", new[] { "Canvas" }, null);
        canvas.GetComponent<Canvas>().worldCamera = cam.GetComponent<Camera>();
        canvas.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        canvas.transform.position = new Vector3(0, 0, 100);
        ShipController ship = StandInHost.Create("Ship1", new[] { "ShipController" }, "ShipCanvas").GetComponent<ShipController>();
        StandInHost.Frame();
        Assert.Equal(ShipTarget.ExecType.START, ship.shipTarget._ExecType);

        // The 4 s turn ends by iTween's End message, then the ship sails; arriving picks a new point.
        StandInHost.Frames(250);
        Assert.Equal(ShipTarget.ExecType.END, ship.shipTarget._ExecType);
        Vector3 from = ship.transform.position;
        int frames = 0;
        // Capped at 10000 frames so that a ship that never arrives fails the NONE assert instead
        // of hanging.
        while (ship.shipTarget._ExecType == ShipTarget.ExecType.END && frames++ < 10000)
        {
            StandInHost.Frame();
        }
        Assert.Equal(ShipTarget.ExecType.NONE, ship.shipTarget._ExecType);
        StandInHost.Frame();
        Assert.Equal(ShipTarget.ExecType.START, ship.shipTarget._ExecType);
        Assert.NotEqual(from, ship.transform.position);
    }

    [Fact]
    public void BuoyancyFloatsOnTheOceanAndHoldsWhileTheOceanIsStopped()
    {
        Start();
        Ocean ocean = StandInHost.Create("Ocean", new[] { "Ocean" }, null).GetComponent<Ocean>();
        GameObject buoy = StandInHost.Create("Buoy", new[] { "Boyant" }, null);
        buoy.GetComponent<Boyant>().buoyancy = 2f;
        buoy.transform.position = new Vector3(10, 0, 5);
        StandInHost.Frames(30);
        Vector3 p = buoy.transform.position;
        float choppy = ocean.GetChoppyAtLocation2(p.x, p.z);
        // Expected height is the wave height at x moved back by the choppy offset, plus the
        // buoyancy of 2, compared to three decimal places.
        Assert.Equal(ocean.GetWaterHeightAtLocation2(p.x - choppy, p.z) + 2f, p.y, 3);

        ocean.gameObject.SetActive(false);
        buoy.transform.position = new Vector3(50, 50, 50);
        StandInHost.Frames(10);
        // Although it was moved to (50, 50, 50), the buoy is expected back at p after 10 frames
        // with the ocean inactive.
        Assert.Equal(p, buoy.transform.position);
    }
}
