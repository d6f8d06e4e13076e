using SharedKernel.Global;

namespace BLL.Workflow._IAppServices
{
    /// <summary>
    /// A service that takes the request's mail switches from the controller.
    /// </summary>
    public interface ISendMailData
    {
        SendMailData SendMailData { get; set; }
    }
}
