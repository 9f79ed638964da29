// Replacement for an outside helper the RalbeZo app uses: it pauses the user's music while the
// splash video plays and resumes it afterwards, over the stand-in XNA MediaPlayer.
using Microsoft.Xna.Framework.Media;

namespace ResumeMusicPlayTest
{
    public static class XnaMusicUtil
    {
        private static bool _wasPlaying;

        /// <summary>Remembers whether the user's music was playing and, if asked, pauses it.</summary>
        public static void SaveCurrentMediaState(bool pause)
        {
            _wasPlaying = MediaPlayer.State == MediaState.Playing;
            if (pause && _wasPlaying) MediaPlayer.Pause();
        }

        /// <summary>Resumes the music that SaveCurrentMediaState found playing.</summary>
        public static void RestoreCurrentMediaState()
        {
            if (_wasPlaying) MediaPlayer.Resume();
            _wasPlaying = false;
        }
    }
}
