/*
 * Checks that a launched ship answers the flight keys. Launched sets up a hosted round through
 * SeatTests.Setup, queues a team-2 corvette and runs until the local player's ship exists. The
 * test holds each movement action in turn, then aims at the nearest other sector and holds Hyper
 * until the targeting info reports that sector.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class FlightKeysTests
{
	// A player hosting on team 2 in a light corvette just launched: a gunner in a bot's, or the
	// pilot of their own, with a bot gunner if crew.
	public static ShipInfo Launched(out AssaultScene level, bool crew = false, int seat = 0)
	{
		PendingTeamShip ship = SeatTests.Setup(out level, out int bot, seat > 0);
		// A positive seat puts the local player in that seat; otherwise, with crew, the bot takes
		// seat 1.
		if (crew || seat > 0) level.teamUI.RequestTakePendingSeat(ship.id, seat > 0 ? seat : 1, seat > 0 ? level.pManager.GetLocalId() : bot);
		level.teamUI.QueueShip(ship.id, 2, new int[0], (int)ShipClass.CORVETTE);
		TestGame.RunUntil(() => TestGame.All<ShipInfo>().Any(s => s.myShip), 5f);
		Host.Run(0.5f);
		return TestGame.All<ShipInfo>().First(s => s.myShip);
	}

	[Fact]
	public void HeldKeysMoveALaunchedShipAndTheHyperKeyJumps()
	{
		ShipInfo ship = Launched(out AssaultScene level);
		Rigidbody body = ship.rigidbody;
		foreach (string action in new[] { "ThrustForward", "StrafeLeft", "AscendUp", "YawLeft", "PitchUp", "RollLeft" })
		{
			// Spin left over from the previous action is cleared, so a rotation measured here
			// comes from this press.
			body.angularVelocity = Vector3.zero;
			Vector3 velocity = body.velocity;
			Quaternion rotation = ship.transform.rotation;
			TestGame.Press(action, 0.5f);
			// A thrust key shows as a velocity change and a turning key as a rotation change; more
			// than 1 unit or 1 degree passes.
			Assert.True((body.velocity - velocity).magnitude > 1f || Quaternion.Angle(rotation, ship.transform.rotation) > 1f, action);
		}

		PilotControls pilot = ship.GetComponent<PilotControls>();
		SectorControl to = TestGame.All<SectorControl>().Where(s => s != pilot.currentSector)
			.OrderBy(s => Vector3.Distance(s.transform.position, ship.transform.position)).First();
		ship.transform.rotation = Quaternion.LookRotation(to.transform.position - ship.transform.position);
		body.angularVelocity = Vector3.zero;
		TestGame.Press("Hyper", 30f);
		Assert.True(pilot.hypering || pilot.currentSector == to);
		Assert.True(TestGame.RunUntil(() => level.targetInfo.mySector == to, 60f));
		Assert.Same(to, pilot.currentSector);
	}
}
