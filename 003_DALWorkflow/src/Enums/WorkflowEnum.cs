namespace DAL.Workflow
{
    public static class WorkflowEnum
    {
        /// <summary>
        /// A request still waiting on a signer has the pending code 0.
        /// </summary>
        public enum RequestStatus
        {
            Pending = 0
        }
    }
}
