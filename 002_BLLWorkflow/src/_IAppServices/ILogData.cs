using SharedKernel.Global;

namespace BLL.Workflow._IAppServices
{
    /// <summary>
    /// A service that takes the acting user's log values from the controller.
    /// </summary>
    public interface ILogData
    {
        LogData LogData { get; set; }
    }
}
