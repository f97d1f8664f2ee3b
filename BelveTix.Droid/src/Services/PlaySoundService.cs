using Android.Media;
using BelveTix.Services;

namespace BelveTix.Droid.Services
{
    public class PlaySoundService : IPlaySoundService
    {
        private static readonly string UrlSomNovoPedido = "https://www.app-sounds.example/sons/novopedido.wav";
        private static MediaPlayer _mediaPlayer;
        private static bool isPrepared = false;

        /// <summary>
        /// The player and its flag are static, so all instances share one looping alert until
        /// StopSoundNovoPedido releases it.
        /// </summary>
        public void PlaySoundNovoPedido()
        {
            try
            {
                if (_mediaPlayer == null)
                {
                    _mediaPlayer = new MediaPlayer();
                    _mediaPlayer.SetAudioStreamType(Stream.Music);
                    _mediaPlayer.SetDataSource(UrlSomNovoPedido);
                    _mediaPlayer.Looping = true;
                    _mediaPlayer.SetVolume(1.0f, 1.0f);
                    // Prepare runs synchronously and blocks the calling thread while the URL
                    // loads. If it throws, the player is left in its error state, so the catch
                    // below releases it and the next call builds a new one.
                    _mediaPlayer.Prepare();
                    isPrepared = true;
                }

                if (!isPrepared)
                {
                    _mediaPlayer.Prepare();
                    isPrepared = true;
                }

                // Starting only when not already playing keeps repeated alerts from restarting the
                // loop.
                if (!_mediaPlayer.IsPlaying)
                {
                    _mediaPlayer.Start();
                }
            }
            catch (System.Exception) { if (!isPrepared) StopSoundNovoPedido(); }
        }

        public void StopSoundNovoPedido()
        {
            try
            {
                if (_mediaPlayer != null)
                {
                    if (_mediaPlayer.IsPlaying)
                    {
                        _mediaPlayer.Stop();
                    }
                    // After Release the player cannot be reused, so it is nulled and isPrepared
                    // cleared so the next play builds a new one.
                    _mediaPlayer.Release();
                    _mediaPlayer = null;
                    isPrepared = false;
                }
            }
            catch (System.Exception) { }
        }
    }
}
