/*
 * Contract to start work, as a service or not, and stop it.
 */
namespace HL7MSG
{
    public interface IServiceWorker
    {
        void start(bool asService);
        void stop();
    }
}
