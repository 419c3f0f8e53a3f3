/*
 * Links networked uSpeak voice objects to the ship UI. SetVOIPNetwork, on each voice object, finds
 * the PlayerManager, gives the sender the local player id when this network view is locally owned,
 * and adds its USpeaker to the SpeakingPlayers list. It then calls PushTeamDataToLocalUSpeak on
 * the manager. SpeakingPlayers rebuilds a comma-separated list of colored names of talking,
 * unmuted speakers each frame, and shows or hides its panel to match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SetVOIPNetwork : MonoBehaviour
{
    public PlayerManager pManager;
    public BOTCNetworkUSpeakSender sender;

    public virtual void Start()
    {
        pManager = (PlayerManager)GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager));
        if (networkView.isMine)
            sender.SetLocalPlayer(pManager.GetLocalId());
        // Depends on this exact UI hierarchy path; if any object in it is renamed, Find returns
        // null and the GetComponent call throws.
        SpeakingPlayers voipSpeakers = (SpeakingPlayers)GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel - uSpeak").GetComponent(typeof(SpeakingPlayers));
        voipSpeakers.speakers.Add((USpeaker)GetComponent(typeof(USpeaker)));
        pManager.PushTeamDataToLocalUSpeak();
    }

    public virtual void Main() { }
}

[Serializable]
public class SpeakingPlayers : MonoBehaviour
{
    public List<USpeaker> speakers;
    public PlayerManager pManager;
    public UILabel speakingLabel;
    public GameObject speakersObject;

    public virtual void Start() { pManager = (PlayerManager)GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager)); }

    public virtual void Update()
    {
        string names = string.Empty;
        bool first = true;
        string separator = string.Empty;
        // The separator is empty before the first listed name, so three talkers read "A, B, C"
        // with no leading separator.
        foreach (USpeaker speaker in speakers)
            if (speaker.IsTalking && !speaker.Mute)
            {
                // Each speaker object must also carry a BOTCNetworkUSpeakSender, whose playerId
                // selects the name shown.
                string speakerName = pManager.GetColoredPlayerName(((BOTCNetworkUSpeakSender)speaker.GetComponent(typeof(BOTCNetworkUSpeakSender))).playerId);
                names += separator + speakerName;
                if (first)
                {
                    separator = ", ";
                    first = false;
                }
            }
        if (names == string.Empty)
        {
            // Deactivates the panel only when it is active, so a hidden panel is not touched again
            // each frame.
            if (speakersObject.activeInHierarchy)
                speakersObject.SetActive(false);
        }
        else
        {
            speakersObject.SetActive(true);
            speakingLabel.text = names;
        }
    }

    public virtual void Main() { }
}
