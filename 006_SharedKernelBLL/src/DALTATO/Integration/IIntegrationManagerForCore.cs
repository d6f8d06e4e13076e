namespace DALTATO.Integration
{
    /// <summary>
    /// The integration manager that every API controller is handed; the controllers' base keeps
    /// it for the actions.
    /// </summary>
    public interface IIntegrationManagerForCore
    {
    }
}
