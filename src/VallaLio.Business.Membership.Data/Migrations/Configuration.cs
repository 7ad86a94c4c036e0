/*
 * Configures migrations for MembershipContext so only explicit migration classes apply, and runs
 * the core seed after each update.
 */
using System.Data.Entity.Migrations;
using VallaLio.Business.Membership.Data.Context;

namespace VallaLio.Business.Membership.Migrations
{
    public sealed class Configuration : DbMigrationsConfiguration<MembershipContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
            // CommandTimeout is in seconds, allowing each migration command up to five minutes.
            CommandTimeout = 300;
        }

        protected override void Seed(MembershipContext context)
        {
            base.Seed(context);
            MembershipContextCoreInitializer.Seed(context);
        }
    }
}
