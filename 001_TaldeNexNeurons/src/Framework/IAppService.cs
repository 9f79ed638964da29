namespace TaldeNex.Neurons.Framework
{
    /// <summary>
    /// A service that Initializer starts once the container is set up.
    /// </summary>
    public interface IAppService
    {
        void StartService();
        void StopService();
    }
}
