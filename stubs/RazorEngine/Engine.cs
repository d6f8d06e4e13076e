// Stand-in for the RazorEngine package, which is not served here: it hands on to RazorLight.
using RazorEngine.Templating;

namespace RazorEngine
{
    public static class Engine
    {
        public static RazorEngineService Razor { get; } = new RazorEngineService();
    }
}
