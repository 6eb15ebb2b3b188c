// Stand-in for MasterAudio's SoundGroupVariation (DarkTonic audio middleware): one voice of a sound group, playing until stopped.
namespace DarkTonic.MasterAudio
{
    public class SoundGroupVariation
    {
        internal readonly string BusName;

        internal SoundGroupVariation(string busName)
        {
            BusName = busName;
        }

        public bool IsPlaying { get; private set; }

        internal void Play()
        {
            IsPlaying = true;
        }

        public void Stop(bool stopEndDetection = false)
        {
            IsPlaying = false;
        }
    }
}
