// Stand-in for the Unity engine: AudioListener as a plain holder (no sound is played).
namespace UnityEngine
{
    public class AudioListener : Behaviour { }
}
