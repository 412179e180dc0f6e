/*
 * Empty internal class with only a parameterless constructor.
 */
namespace RenlaRa.DataAccessLayer.Services
{
    class ProxyDBService
    {
        public ProxyDBService()
        {
        }
    }
}
