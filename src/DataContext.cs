/*
 * Entity Framework 6 context over an existing database: each DbSet maps one DBModel class to a
 * table of the same name, and SendSMS opens its own instance to read settings and store SMS rows.
 */
using DBModel;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace TorleVik
{
    public class DataContext : DbContext
    {
        static DataContext()
        {
            // The database exists already: Entity Framework must not create, check or migrate it.
            Database.SetInitializer<DataContext>(null);
        }

        /// <summary>
        /// The name= form makes EF throw if the config has no connection string of that name.
        /// </summary>
        public DataContext() : base("name=DataContext")
        {
        }

        public DbSet<Draw_Config> MDraw_Config { get; set; }
        public DbSet<Modules_Logs> MModules_Logs { get; set; }
        public DbSet<SystemIDs> MSystemIDs { get; set; }
        public DbSet<Users_Draw> MUsers_Draw { get; set; }
        public DbSet<Users_Draw_Results> MUsers_Draw_Results { get; set; }
        public DbSet<UserMaster> MUserMaster { get; set; }
        public DbSet<SMS_Config> MSMS_Config { get; set; }
        public DbSet<SysConfig> MSysConfig { get; set; }
        public DbSet<SMS> MSMS { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this, MSMS_Config would map to table SMS_Configs instead of SMS_Config.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
        }
    }
}
