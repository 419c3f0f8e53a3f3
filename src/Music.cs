using UnityEngine;

/// <summary>
/// Empty marker component; SaveOptions treats an audio source as music when this is on the same
/// object.
/// </summary>
public class Music : MonoBehaviour {}
