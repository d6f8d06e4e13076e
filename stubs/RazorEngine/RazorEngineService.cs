// Stand-in for the RazorEngine package, which is not served here: it hands on to RazorLight.
using System;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using RazorLight;

namespace RazorEngine.Templating
{
    public class RazorEngineService
    {
        private readonly RazorLightEngine _engine = new RazorLightEngineBuilder()
            .UseMemoryCachingProvider()
            // RazorEngine encodes markup characters only and leaves the letters of every script as they are.
            .AddPrerenderCallbacks(page => ((TemplatePageBase)page).HtmlEncoder = HtmlEncoder.Create(UnicodeRanges.All))
            .Build();

        /// <summary>
        /// Compiles the template under the key and renders it with the model; modelType is not
        /// needed, as RazorLight takes the model's own type.
        /// </summary>
        public string RunCompile(string templateSource, string name, Type modelType, object model)
        {
            return _engine.CompileRenderStringAsync(name, templateSource, model).GetAwaiter().GetResult();
        }
    }
}
