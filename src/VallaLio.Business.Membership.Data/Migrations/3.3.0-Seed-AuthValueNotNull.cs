using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;
    
namespace VallaLio.Business.Membership.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class AuthValueNotNull : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AuthValueNotNull));

        string IMigrationMetadata.Id
        {
            get { return "201604161145061_AuthValueNotNull"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            DropIndex("Mbr.AuthMethodValue", "__IX_AuthMethodValue_UserId_AuthMethodCode_AttributeCode_Value");
            AlterColumn("Mbr.AuthMethodValue", "Value", c => c.String(nullable: false, maxLength: 1024));
            CreateIndex("Mbr.AuthMethodValue", new[] { "UserId", "AuthMethodCode", "AttributeCode", "Value" }, name: "__IX_AuthMethodValue_UserId_AuthMethodCode_AttributeCode_Value");
        }
        
        public override void Down()
        {
            DropIndex("Mbr.AuthMethodValue", "__IX_AuthMethodValue_UserId_AuthMethodCode_AttributeCode_Value");
            AlterColumn("Mbr.AuthMethodValue", "Value", c => c.String(maxLength: 1024));
            CreateIndex("Mbr.AuthMethodValue", new[] { "UserId", "AuthMethodCode", "AttributeCode", "Value" }, name: "__IX_AuthMethodValue_UserId_AuthMethodCode_AttributeCode_Value");
        }
    }
}
