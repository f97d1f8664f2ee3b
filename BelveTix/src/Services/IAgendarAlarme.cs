namespace BelveTix.Services
{
    /// <summary>
    /// Platform hook to schedule an alarm; its behavior is defined by the implementation.
    /// </summary>
    public interface IAgendarAlarme
    {
        void AgendarAlarme();
    }
}
