/*
 * Drives the kart's controls, drifting, boost pads, waypoints and recovery through the host's
 * player loop. Each fact starts a race or the game and then sets keys with Input.SetKey. Where a
 * physics engine would report contact, the fact fakes it by setting wheel or ground state, or by
 * calling Game.Trigger. It then advances time with Host.Run, Host.Frame or Game.Hold, and checks
 * the kart's KartMovement fields, wheel colliders or rigidbody.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DrivingTests
{
    [Fact]
    public void AHumansKeysDriveAndSteerTheWheels()
    {
        GameObject kart = Game.Race();
        WheelCollider[] wheels = kart.GetComponent<KartParts>().wheelColliders;
        Input.SetKey(KeyCode.W, true);
        Input.SetKey(KeyCode.D, true);
        Host.Run(0.1f);
        Assert.Equal(1, kart.GetComponent<KartMovement>().Throttle);
        // With W held every wheel gets negative motor torque, and with S held positive, so forward
        // drive is the negative direction in this game.
        Assert.All(wheels, w => Assert.True(w.motorTorque < 0));
        Assert.True(wheels[0].steerAngle > 100);
        Assert.Equal(90, wheels[2].steerAngle);
        Input.SetKey(KeyCode.W, false);
        Input.SetKey(KeyCode.D, false);
        Game.Hold(KeyCode.S, 0.1f);
        Assert.All(wheels, w => Assert.True(w.motorTorque > 0));
    }

    [Fact]
    public void TheDriftButtonHopsTheKart()
    {
        GameObject kart = Game.Race();
        Game.Hold(KeyCode.Space, 0.04f);
        // Two decimals of precision let the test pass with small float error in the hop's upward
        // speed.
        Assert.Equal(15, kart.GetComponent<Rigidbody>().velocity.y, 2);
    }

    // The physics engine's report: every wheel on the ground, turning as at the given speed.
    static void OnTheGround(GameObject kart, float speed)
    {
        WheelCollider[] wheels = kart.GetComponent<KartParts>().wheelColliders;
        foreach (WheelCollider w in wheels)
        {
            w.isGrounded = true;
            // A wheel's rpm is its speed over its circumference times 60, which is speed times 30
            // over pi times the radius; for speed 10, radius 0.5 and scale 1 that gives about
            // -191. The sign is negative to match forward motor torque.
            w.rpm = -speed * 30 / (Mathf.PI * wheels[0].radius * wheels[0].transform.localScale.y);
        }
    }

    [Fact]
    public void HoldingDriftWithASteerAtSpeedDriftsAndLettingGoBoosts()
    {
        GameObject kart = Game.Race();
        KartMovement movement = kart.GetComponent<KartMovement>();
        // Eighty percent of the nominal top speed is used so the kart is fast enough to drift.
        OnTheGround(kart, movement.nominalMaxSpeed * 0.8f);
        Input.SetKey(KeyCode.W, true);
        Input.SetKey(KeyCode.D, true);
        Input.SetKey(KeyCode.Space, true);
        Host.Run(0.1f);
        Assert.Equal(1, movement.driftInside);
        Host.Run(1.7f);
        Assert.Equal(2, movement.driftBoostType);
        Input.SetKey(KeyCode.Space, false);
        Host.Frame();
        Assert.Equal(0, movement.driftInside);
        Assert.Equal(1.7f, movement.boostSeconds, 1);
    }

    [Fact]
    public void ABoostPadUnderTheWheelsBoostsTheKart()
    {
        GameObject kart = Game.Race();
        // Setting material clears the ground's own copy, so the next read gives "boostPad
        // (Instance)" with friction 0.8.
        Physics.ground.material = new PhysicMaterial("boostPad") { dynamicFriction = 0.8f };
        Host.Frame();
        // No boost comes before OnTheGround marks the wheels as touching the pad.
        Assert.Equal(0, kart.GetComponent<KartMovement>().boostSeconds);
        OnTheGround(kart, 10);
        Host.Frame();
        Assert.True(kart.GetComponent<KartMovement>().boostSeconds > 0.9f);
    }

    [Fact]
    public void ACpuFollowsTheWaypointsAndStaysOnTheMainPathAtAFork()
    {
        Game.Race();
        GameObject fork = new GameObject("Fork") { tag = "AI Waypoint" };
        fork.AddComponent<SphereCollider>();
        // The extra waypoint shares order 2 with Waypoint 2 but has another trackID, so it stands
        // for a side branch.
        var wpc = fork.AddComponent<AIwaypointController>();
        wpc.order = 2; wpc.trackID = 1;
        KartMovement cpu = GameController.racer[1].car.GetComponent<KartMovement>();
        Game.Trigger(cpu.gameObject, GameObject.Find("Waypoint 0"));
        Assert.Equal("Waypoint 1", cpu.nextWaypoint.name);
        Game.Trigger(cpu.gameObject, GameObject.Find("Waypoint 1"));
        Assert.Equal("Waypoint 2", cpu.nextWaypoint.name);
        // After the last waypoint the next one wraps round to Waypoint 0.
        Game.Trigger(cpu.gameObject, GameObject.Find("Waypoint 3"));
        Assert.Equal("Waypoint 0", cpu.nextWaypoint.name);
    }

    [Fact]
    public void OutOfBoundsPutsTheKartBackAboveItsLastWaypoint()
    {
        GameObject kart = Game.Race();
        KartMovement movement = kart.GetComponent<KartMovement>();
        GameObject edge = new GameObject("Edge") { tag = "Out of Bounds" };
        edge.AddComponent<BoxCollider>();
        // The kart first passes Waypoint 0 so that it has a last waypoint to be put back above.
        Game.Trigger(kart, GameObject.Find("Waypoint 0"));
        Game.Trigger(kart, edge);
        Assert.Equal(1, movement.disabledType);
        Host.Run(1);
        Assert.True(kart.GetComponent<Rigidbody>().isKinematic);
        // The kart need only be within 3 units of the point 4 above the origin.
        Assert.True(Vector3.Distance(kart.transform.position, new Vector3(0, 4, 0)) < 3);
        Host.Run(0.6f);
        Assert.False(kart.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(0, movement.disabledType);
    }

    [Fact]
    public void AnUpsideDownKartIsRecoveredAfterTwoSeconds()
    {
        GameObject kart = Game.Race();
        kart.transform.rotation = Quaternion.Euler(0, 0, 180);
        // At 1.9 seconds upside down nothing happens yet, and by 2.1 seconds the kart is disabled
        // for recovery.
        Host.Run(1.9f);
        Assert.Equal(0, kart.GetComponent<KartMovement>().disabledType);
        Host.Run(0.2f);
        Assert.Equal(1, kart.GetComponent<KartMovement>().disabledType);
    }

    [Fact]
    public void SpeedZoneLimitsScaleWithTheClass()
    {
        Game.Start();
        var zone = new GameObject("Zone").AddComponent<AISpeedZone>();
        GameController.RaceClass = GameController.Classes.CC50;
        Assert.Equal(60, zone.Limit);
        // Turning on scale raises the CC50 limit from 60 to 90.
        zone.scale = true;
        Assert.Equal(90, zone.Limit);
    }
}
