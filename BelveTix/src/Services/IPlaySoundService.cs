namespace BelveTix.Services
{
    /// <summary>
    /// Platform hook to start and stop the new-order sound.
    /// </summary>
    public interface IPlaySoundService
    {
        void PlaySoundNovoPedido();
        void StopSoundNovoPedido();
    }
}
