// Stand-in for MasterAudio's SoundGroupAttribute (DarkTonic audio middleware): marks a string field as a sound group name.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class SoundGroupAttribute : PropertyAttribute
    {
    }
}
