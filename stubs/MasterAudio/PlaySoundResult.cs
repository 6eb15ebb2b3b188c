// Stand-in for MasterAudio's PlaySoundResult (DarkTonic audio middleware): the variation a play call started, or null.
namespace DarkTonic.MasterAudio
{
    public class PlaySoundResult
    {
        internal PlaySoundResult(SoundGroupVariation actingVariation)
        {
            ActingVariation = actingVariation;
        }

        public SoundGroupVariation ActingVariation { get; private set; }
    }
}
