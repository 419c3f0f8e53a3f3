/*
 * Registers default bindings for named input actions with cInput when the component starts,
 * pairing each action name with a key or mouse button name.
 */
using UnityEngine;

[System.Serializable]
public class SetupKeys : MonoBehaviour
{
	//sets up the default key bindings
	public void Start () 
	{
		// Runs at start; these are defaults, a binding the player has saved is kept.
		cInput.SetKey("YawLeft","A");
		cInput.SetKey("YawRight","D");
		cInput.SetKey("ThrustForward","W");
		cInput.SetKey("ThrustBack","S");
		cInput.SetKey("RollRight","RightArrow");
		cInput.SetKey("RollLeft","LeftArrow");
		cInput.SetKey("PitchUp","UpArrow");
		cInput.SetKey("PitchDown","DownArrow");
		cInput.SetKey("StrafeRight","E");
		cInput.SetKey("StrafeLeft","Q");
		cInput.SetKey("AscendUp","R");
		cInput.SetKey("AscendDown","F");
		cInput.SetKey("TurretYawRight","L");
		cInput.SetKey("TurretYawLeft","J");
		cInput.SetKey("TurretPitchUp","I");
		cInput.SetKey("TurretPitchDown","K");
		cInput.SetKey("SpecZoomUp","LeftShift");
		cInput.SetKey("SpecZoomDown","LeftControl");
		// Fire and SwitchWeapons are bound to mouse buttons, not keyboard keys.
		cInput.SetKey("Fire","Mouse0");
		cInput.SetKey("SwitchWeapons","Mouse1");
		cInput.SetKey("SelectTarget","T");
		cInput.SetKey("Hyper","H");
		cInput.SetKey("Ability","G");
		// Seat1 to Seat6 use the top-row number keys, named Alpha1 to Alpha6.
		cInput.SetKey("Seat1","Alpha1");
		cInput.SetKey("Seat2","Alpha2");
		cInput.SetKey("Seat3","Alpha3");
		cInput.SetKey("Seat4","Alpha4");
		cInput.SetKey("Seat5","Alpha5");
		cInput.SetKey("Seat6","Alpha6");
		cInput.SetKey("CycleSeat","C");
		// MateCam1 to MateCam6 map onto F1 to F6, and F7 cycles the seat camera.
		cInput.SetKey("MateCam1","F1");
		cInput.SetKey("MateCam2","F2");
		cInput.SetKey("MateCam3","F3");
		cInput.SetKey("MateCam4","F4");
		cInput.SetKey("MateCam5","F5");
		cInput.SetKey("MateCam6","F6");
		cInput.SetKey("CycleSeatCam","F7");
		cInput.SetKey("ThirdCam","V");
		cInput.SetKey("Menu","Escape");
		cInput.SetKey("Scoreboard","Tab");
		// This action name is all lowercase, so lookups must use the same spelling.
		cInput.SetKey("showfps","F12");
		cInput.SetKey("TextChatAll","Y");
		cInput.SetKey("TextChatTeam","U");
		cInput.SetKey("TextChatCrew","O");
		cInput.SetKey("ToggleChatMode","P");
		// Space toggles spectator mode, and B, N, M, Z and X drive the spectator info and the ship
		// and sector cycling.
		cInput.SetKey("ToggleSpecMode","Space");
		cInput.SetKey("ToggleSpecInfo","B");
		cInput.SetKey("CycleShipsUp","N");
		cInput.SetKey("CycleShipsDown","M");
		cInput.SetKey("CycleSectorsLeft","Z");
		cInput.SetKey("CycleSectorsRight","X");
	}
}
