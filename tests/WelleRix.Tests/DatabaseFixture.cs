using System;
using System.Configuration;
using System.Linq;
using WeldeMex.Stubs.SqlServer;
using Xunit;

namespace WelleRix.Tests
{
    /// <summary>
    /// The database tests run on their own, after the parallel ones, so the connection strings
    /// change while no other test reads the configuration.
    /// </summary>
    [CollectionDefinition(nameof(DatabaseCollection), DisableParallelization = true)]
    public sealed class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }

    /// <summary>
    /// Starts the SQL Server stand-in on a free loopback port and points the
    /// connection strings the database code reads at it ("avalon" finds "Avalon": the names are
    /// matched ignoring case). Mono's RefreshSection does nothing, so the loaded section is
    /// changed in place, which Mono allows.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        private readonly SqlServerStandIn server = new SqlServerStandIn(0);

        public DatabaseFixture()
        {
            var strings = ConfigurationManager.ConnectionStrings;
            foreach (var name in new[] { "Avalon", "ScreenCapture", "CrawlerStats", "Weldemex_dev", "PSOPS", "MAPViolation" })
            {
                foreach (var old in strings.Cast<ConnectionStringSettings>().Where(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)).ToList())
                {
                    strings.Remove(old);
                }
                strings.Add(new ConnectionStringSettings(name, server.ConnectionString(name)));
            }
        }

        public SqlStore Store => server.Store;

        public void Dispose() => server.Dispose();
    }
}
