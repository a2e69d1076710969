/*
 * Gives storage code an interface over an Entity Framework Core context: four DbSet tables plus
 * EnsureCreated and SaveChanges.
 */
using Microsoft.EntityFrameworkCore;
using Brimeto.Geospatial.Cscm.StorageModel;

namespace Brimeto.Geospatial.Cscm
{
    /// <summary>
    /// The database context APIs.
    /// </summary>
    public interface IDbContext
    {
        // EntityFramework API        
        bool EnsureCreated();

        DbSet<VersionInfo> DatabaseInfoTable { get; }
        DbSet<Component> ComponentTable { get; }
        DbSet<ComponentAlias> ComponentAliasTable { get; }
        DbSet<AreaOfInterest> AreaOfInterestTable { get; }
        /// <summary>
        /// Edits made through the DbSet tables are written only when this is called.
        /// </summary>
        int SaveChanges();
    }



}
