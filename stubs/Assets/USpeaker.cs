// Stands in for uSpeak's USpeaker: a player's voice, on that player's voice object, a copy on every
// peer. The microphone is a device: here the local player talks while the talk key is held (the
// host's typed input: `key F8 SECONDS`). The owner's copy then records frames of 8 kHz samples and
// hands each to its object's handler ("USpeakOnSerializeAudio"), which sends it to whom it chooses;
// a copy given audio (ReceiveAudio) is talking while it plays, unless muted.
using UnityEngine;

public class USpeaker : MonoBehaviour
{
    public const string TalkKey = "F8";
    const float Rate = 8000f, FrameSeconds = 0.1f;
    float recorded, playedUntil;

    public bool Mute { get; set; }
    public bool IsTalking { get { return Time.time < playedUntil; } }

    void Update()
    {
        if (!networkView.isMine || !Input.GetKey(TalkKey)) return;
        recorded += Time.deltaTime;
        if (recorded < FrameSeconds) return;
        SendMessage("USpeakOnSerializeAudio", new byte[(int)(recorded * Rate)]);
        recorded = 0f;
    }

    public void ReceiveAudio(byte[] data)
    {
        if (!Mute) playedUntil = Mathf.Max(playedUntil, Time.time) + data.Length / Rate;
    }
}
