using DALTATO.Integration;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace API.Workflow
{
    public partial class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);

            builder.Services.AddControllers();
            builder.Services.AddSingleton<IIntegrationManagerForCore, IntegrationManagerForCore>();

            var app = builder.Build();
            app.MapControllers();
            app.Run();
        }
    }
}
