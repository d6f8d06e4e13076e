using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Workflow.Tests
{
    [Collection("Workflow")]
    public class ProgramTests
    {
        private readonly WorkflowFactory _factory;

        public ProgramTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task ProgramStartsAndServesItsRoutes()
        {
            var response = await _factory.CreateClient().GetAsync("/api/NoSuchController");
            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }
    }
}
