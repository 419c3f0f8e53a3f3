/*
 * Checks the camera keys: a gunner's MateCam keys switching between the seat camera and the
 * pilot's camera, the ThirdCam orbit responding to roll input, and a spectator cycling between
 * sectors.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class CameraTests
{
	[Fact]
	public void AGunnersMateCamKeyShowsThePilotsCameraAndThirdCamOrbits()
	{
		ShipInfo ship = FlightKeysTests.Launched(out AssaultScene level, seat: 1);
		MateCam mate = ship.GetComponent<MateCam>();
		TestGame.Press("MateCam3");
		Assert.Same(ship.GetSeatCam(2), mate.GetCurrentCam());
		TestGame.Press("MateCam1");
		Camera pilotCam = ship.transform.Find("PilotCam").camera;
		Assert.Same(pilotCam, mate.GetCurrentCam());
		Assert.True(pilotCam.enabled && !ship.GetSeatCam(2).enabled);
		// Seen from a gunner seat, the pilot's camera is drawn in a viewport that starts three
		// quarters of the way across the screen.
		Assert.Equal(0.75f, pilotCam.rect.x);

		TestGame.Press("ThirdCam");
		Camera third = ship.transform.Find("ThirdCam").camera;
		Assert.Same(third, level.currentData.GetCurrentCam());
		// Orbiting is detected by comparing the camera's localCurrentPos before and after 0.2
		// seconds of RollLeft.
		Vector3 from = third.GetComponent<GameCamera>().localCurrentPos;
		TestGame.Press("RollLeft", 0.2f);
		Assert.NotEqual(from, third.GetComponent<GameCamera>().localCurrentPos);
	}

	[Fact]
	public void TheSpectatorsKeysOrbitTheSectorsInTurn()
	{
		AssaultScene level = TestServer.Host();
		GameObject.Find("Button - Spectate").SendMessage("OnClick");
		TestGame.Press("ToggleSpecMode");
		// In spectator orbit mode the main camera is parented to the watched sector, so a
		// different parent after CycleSectorsRight means the view moved on.
		Transform sector = level.mainCam.transform.parent;
		Assert.NotNull(sector);
		TestGame.Press("CycleSectorsRight");
		Assert.NotSame(sector, level.mainCam.transform.parent);
	}
}
