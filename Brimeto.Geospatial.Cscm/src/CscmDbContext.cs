/*
 * The Entity Framework Core context that IDbContext describes: one table per storage model class,
 * each keyed by its ID column. The caller chooses the provider and connection through the options,
 * e.g. UseSqlite("Data Source=coord.sqlite"), and calls EnsureCreated to make the schema.
 */
using Microsoft.EntityFrameworkCore;
using Brimeto.Geospatial.Cscm.StorageModel;

namespace Brimeto.Geospatial.Cscm
{
    /// <summary>
    /// Database context of the component store.
    /// </summary>
    public class CscmDbContext : DbContext, IDbContext
    {
        /// <summary>
        /// Creates the context with the caller's options.
        /// </summary>
        public CscmDbContext(DbContextOptions<CscmDbContext> options) : base(options)
        {
        }

        /// <inheritdoc/>
        public DbSet<VersionInfo> DatabaseInfoTable { get; set; }

        /// <inheritdoc/>
        public DbSet<Component> ComponentTable { get; set; }

        /// <inheritdoc/>
        public DbSet<ComponentAlias> ComponentAliasTable { get; set; }

        /// <inheritdoc/>
        public DbSet<AreaOfInterest> AreaOfInterestTable { get; set; }

        /// <summary>
        /// Creates the database and its tables if they do not exist.
        /// </summary>
        public bool EnsureCreated()
        {
            return Database.EnsureCreated();
        }
    }
}
