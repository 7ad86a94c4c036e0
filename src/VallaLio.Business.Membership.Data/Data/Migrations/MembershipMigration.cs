using VallaLio.Business.Membership.Data.Context;
using VallaLio.Business.Membership.Migrations;
using VallaLio.Seed.NLayer.Data.EntityFramework;

namespace VallaLio.Business.Membership.Data.Migrations
{
    /// <summary>
    /// Criação das tabelas e atualizações do banco do Membership
    /// </summary>
    public class MembershipMigration : EfMigrateDatabaseToLatestVersion<MembershipContext, Configuration>
    {
        /// <summary>
        /// Applies the pending migrations of the Configuration.
        /// </summary>
        public override void Migrate()
        {
            new System.Data.Entity.Migrations.DbMigrator(new Configuration()).Update();
        }
    }
}
