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
    /// which does not read this assembly's config file: appSettings then read as empty. Before
    /// any test runs, the web system is started once and the application's own configuration
    /// system is put back.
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
            object applicationSystem = configSystem.GetValue(null);
            HttpUtility.UrlEncode(" ");
            configSystem.SetValue(null, applicationSystem);
        }
    }
}
