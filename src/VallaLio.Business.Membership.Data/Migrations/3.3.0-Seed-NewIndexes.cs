using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;
    
namespace VallaLio.Business.Membership.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class NewIndexes : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(NewIndexes));

        string IMigrationMetadata.Id
        {
            get { return "201604160224386_NewIndexes"; }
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
            DropIndex("Mbr.MemberAttributeValue", new[] { "MemberId" });
            DropIndex("Mbr.UserAttributeValue", new[] { "UserId" });
            DropIndex("Mbr.AuthMethodValue", new[] { "UserId" });
            AlterColumn("Mbr.MemberAttributeValue", "AttributeCode", c => c.String(nullable: false, maxLength: 100));
            AlterColumn("Mbr.UserAttributeValue", "AttributeCode", c => c.String(nullable: false, maxLength: 100));
            AlterColumn("Mbr.AuthMethodValue", "AuthMethodCode", c => c.String(nullable: false, maxLength: 100));
            AlterColumn("Mbr.AuthMethodValue", "AttributeCode", c => c.String(nullable: false, maxLength: 100));
            CreateIndex("Mbr.MemberAttributeValue", new[] { "MemberId", "AttributeCode" }, name: "__IX_MemberAttributeValue_MemberId_AttributeCode");
            CreateIndex("Mbr.UserAttributeValue", new[] { "UserId", "AttributeCode" }, name: "__IX_UserAttributeValue_UserId_AttributeCode");
            CreateIndex("Mbr.AuthMethodValue", new[] { "UserId", "AuthMethodCode", "AttributeCode" }, name: "__IX_AuthMethodValue_UserId_AuthMethodCode_AttributeCode");
        }
        
        public override void Down()
        {
            DropIndex("Mbr.AuthMethodValue", "__IX_AuthMethodValue_UserId_AuthMethodCode_AttributeCode");
            DropIndex("Mbr.UserAttributeValue", "__IX_UserAttributeValue_UserId_AttributeCode");
            DropIndex("Mbr.MemberAttributeValue", "__IX_MemberAttributeValue_MemberId_AttributeCode");
            AlterColumn("Mbr.AuthMethodValue", "AttributeCode", c => c.String());
            AlterColumn("Mbr.AuthMethodValue", "AuthMethodCode", c => c.String());
            AlterColumn("Mbr.UserAttributeValue", "AttributeCode", c => c.String());
            AlterColumn("Mbr.MemberAttributeValue", "AttributeCode", c => c.String());
            CreateIndex("Mbr.AuthMethodValue", "UserId");
            CreateIndex("Mbr.UserAttributeValue", "UserId");
            CreateIndex("Mbr.MemberAttributeValue", "MemberId");
        }
    }
}
