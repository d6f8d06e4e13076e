/*
 * An empty class implementing the controllers' integration manager interface.
 */
namespace DALTATO.Integration
{
    public class IntegrationManagerForCore : IIntegrationManagerForCore
    {
    }
}
