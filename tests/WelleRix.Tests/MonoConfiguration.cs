using System;
using System.Configuration;
using System.Reflection;
using System.Web;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace WelleRix.Tests
{
    /// <summary>
    /// Under Mono, in the app domain the xunit runner creates, the first System.Web call
    /// (HttpUtility and the like) switches ConfigurationManager to the web configuration system,
    /// which does not read this assembly's config file: appSettings then read as empty. Mono runs
    /// this initializer while other test threads may already run, so rather than letting the
    /// switch happen and undoing it (which leaves a window where settings read empty), the web
    /// side is marked as already set up, which makes it skip the switch.
    /// </summary>
    internal static class MonoConfiguration
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void KeepApplicationConfiguration()
        {
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            if (Type.GetType("Mono.Runtime") == null || configSystem == null)
            {
                return;
            }
            Assembly web = typeof(HttpUtility).Assembly;
            FieldInfo webConfig = web.GetType("System.Web.Configuration.WebConfigurationManager")?.GetField("config", BindingFlags.Static | BindingFlags.NonPublic);
            object defaultConfig = web.GetType("System.Web.Configuration.Web20DefaultConfig")?.GetMethod("GetInstance", BindingFlags.Static | BindingFlags.Public)?.Invoke(null, null);
            if (webConfig != null && defaultConfig != null)
            {
                webConfig.SetValue(null, defaultConfig);
                return;
            }
            object applicationSystem = configSystem.GetValue(null);
            HttpUtility.HtmlDecode("&amp;");
            configSystem.SetValue(null, applicationSystem);
        }
    }
}
