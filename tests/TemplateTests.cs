/*
 * Tests the template library and package readers on SQLite files built fresh from Template.sql and
 * Package.sql in each test, so no test sees another's upgrade. Upgrade takes a Package and is
 * checked by reopening the library file. A package whose unique ID differs, ignoring case, or
 * whose template date differs even by one second, is refused. A failing script rolls back the
 * whole upgrade, and libraries whose Template table lacks Cat4ID or Is50300 still take a package.
 * Names turns a node table into its NodeName column for order-sensitive comparisons.
 */
using System;
using System.Data;
using Informant.DataProvider.Template;
using Xunit;

namespace Informant.DataProvider.Tests
{
    public class TemplateTests
    {
        [Fact]
        public void ReadsATemplateLibrary()
        {
            // CreateInstance opens the library from the path that FromSql returns.
            DataBase library = DataBase.CreateInstance(Files.FromSql("Template.sql"));
            Assert.Equal("TPL-A", library.UniqueID);
            Assert.Equal("Sample library", library.Name);
            Assert.Equal(new DateTime(2020, 5, 1, 8, 30, 0), library.ReleaseDate);
            Assert.Equal("Records", library.TreeProvider.GetTreeList().Rows[0]["Name"]);

            DataTable all = library.TreeNodeProvider.GetTreeNodeList();
            Assert.Equal(4, all.Rows.Count);
            Assert.Equal("TPL-A", all.Rows[0]["TemplateUniqueID"]);
            // With false, one of tree 1's four nodes is left out. With true, all four come back.
            DataTable shown = library.TreeNodeProvider.GetTreeNodeList(1, false);
            Assert.Equal(new[] { "Foundations", "Excavation check", "Site diary" }, Names(shown));
            Assert.Equal(4, library.TreeNodeProvider.GetTreeNodeList(1, true).Rows.Count);

            TemplateDataInfo byID = library.TemplateDataProvider.GetTemplate(1);
            Assert.Equal("Excavation check", byID.Name);
            // The template's Data blob is read whole: 1200 bytes.
            Assert.Equal(1200, byID.Data.Length);
            Assert.Equal(1, byID.Cat4ID);
            Assert.True(byID.Is50300);
            // The lookup by name ignores case: "site DIARY" finds the template named "Site diary".
            Assert.Equal(2, library.TemplateDataProvider.GetTemplate("site DIARY").ID);
            Assert.Equal(2, library.TemplateDataProvider.GetTemplateListByCategoryID(2).Rows.Count);
            // An unknown category gives an empty table rather than null.
            Assert.Equal(0, library.TemplateDataProvider.GetTemplateListByCategoryID(9).Rows.Count);

            Assert.Equal(2, library.SummarySettingDataProvider.List().Rows.Count);
            Assert.Equal("A;B", library.SummarySettingDataProvider.GetSummarySetting(1).Value);
            Assert.Equal(2, library.SummarySettingDataProvider.GetSummarySetting("part SUMMARY").ID);
        }

        [Fact]
        public void PackageReadsItsHeaderAndTables()
        {
            Package package = Package.CreateInstance(Files.FromSql("Package.sql"));
            // The package's ID is lower case, yet Upgrade accepts it against the library's
            // "TPL-A".
            Assert.Equal("tpl-a", package.UniqueID);
            Assert.Equal(new DateTime(2020, 5, 1, 8, 30, 0), package.TemplateDate);
            Assert.Equal(new DateTime(2021, 2, 3, 10, 0, 0), package.ReleaseDate);
            Assert.Equal("Second edition", package.Comment);
            Assert.Equal(1, package.GetTreeList().Rows.Count);
            Assert.Equal(3, package.GetTreeNodeList().Rows.Count);
            Assert.Equal(2, package.GetTemplateList().Rows.Count);
            Assert.Equal(1, package.GetSummarySettingsList().Rows.Count);
            // Scripts are fetched by type: type 1 has two rows, type 2 has one.
            Assert.Equal(2, package.GetScripts(1).Rows.Count);
            Assert.Equal(1, package.GetScripts(2).Rows.Count);
        }

        [Fact]
        public void UpgradesALibraryFromAPackage()
        {
            string file = Files.FromSql("Template.sql");
            DataBase library = DataBase.CreateInstance(file);
            // Upgrade returns true on success. The file is then reopened so that only what was
            // written to disk is checked.
            Assert.True(library.Upgrade(Package.CreateInstance(Files.FromSql("Package.sql"))));

            DataBase reread = DataBase.CreateInstance(file);
            Assert.Equal("Records 2021", reread.TreeProvider.GetTreeList().Rows[0]["Name"]);
            // The tree nodes are now the package's three, including the BHSet values they carry.
            Assert.Equal(new[] { "Foundations", "Excavation check", "Concrete pour" }, Names(reread.TreeNodeProvider.GetTreeNodeList(1, true)));
            Assert.Equal("01", reread.TreeNodeProvider.GetTreeNodeList(1, true).Rows[1]["BHSet"]);
            // A template already in the library is updated, a new one inserted, one the package lacks kept.
            TemplateDataInfo updated = reread.TemplateDataProvider.GetTemplate(1);
            Assert.Equal("Excavation check v2", updated.Name);
            Assert.Equal(2, updated.Cat4ID);
            Assert.False(updated.Is50300);
            Assert.Equal(new byte[] { 1, 2 }, updated.Data);
            TemplateDataInfo inserted = reread.TemplateDataProvider.GetTemplate(3);
            Assert.Equal("Concrete pour", inserted.Name);
            Assert.True(inserted.Is50300);
            Assert.Equal("Site diary", reread.TemplateDataProvider.GetTemplate(2).Name);
            // The script whose condition held ran before the templates; the other was skipped; type 2 ran after.
            Assert.Equal("pre", reread.TemplateDataProvider.GetTemplate(2).Serial);
            // No template named "never" exists, which is what the skipped script would have shown.
            Assert.Null(reread.TemplateDataProvider.GetTemplate("never"));
            // The library's name in templateinfo is read straight from the file, showing the
            // header name was copied too.
            Assert.Equal("Sample library 2021", Files.Scalar(file, "select name from templateinfo"));
            Assert.Equal("Batch summary 2021", reread.SummarySettingDataProvider.GetSummarySetting(1).Name);
            // Summary settings go from the library's two rows to the package's one.
            Assert.Equal(1, reread.SummarySettingDataProvider.List().Rows.Count);
        }

        [Fact]
        public void RefusesAPackageForAnotherLibraryOrDate()
        {
            string file = Files.FromSql("Template.sql");
            string other = Files.FromSql("Package.sql");
            // Only the template date differs, by one second, and that alone makes Upgrade throw.
            Files.Execute(other, "update utemplateinfo set templatedate='2020-05-01 08:30:01'");
            Assert.ThrowsAny<Exception>(() => DataBase.CreateInstance(file).Upgrade(Package.CreateInstance(other)));
            // The date matches again, but the unique ID no longer does, so this package is refused
            // as well.
            Files.Execute(other, "update utemplateinfo set templatedate='2020-05-01 08:30:00', templateuniqueid='TPL-B'");
            Assert.ThrowsAny<Exception>(() => DataBase.CreateInstance(file).Upgrade(Package.CreateInstance(other)));
            // After both refusals the tree name is still the original "Records".
            Assert.Equal("Records", DataBase.CreateInstance(file).TreeProvider.GetTreeList().Rows[0]["Name"]);
        }

        [Fact]
        public void AFailurePartWayLeavesTheLibraryAsItWas()
        {
            string file = Files.FromSql("Template.sql");
            string package = Files.FromSql("Package.sql");
            // The added type-2 script names a table that does not exist. Type 2 runs after the
            // templates, so the earlier steps have already run when it fails.
            Files.Execute(package, "insert into UScript values(4,2,null,null,'update nosuchtable set x=1')");
            Assert.ThrowsAny<Exception>(() => DataBase.CreateInstance(file).Upgrade(Package.CreateInstance(package)));
            DataBase library = DataBase.CreateInstance(file);
            // The tree, template 1 and the absent template 3 all match the original file, so the
            // earlier steps were undone too.
            Assert.Equal("Records", library.TreeProvider.GetTreeList().Rows[0]["Name"]);
            Assert.Equal("Excavation check", library.TemplateDataProvider.GetTemplate(1).Name);
            Assert.Null(library.TemplateDataProvider.GetTemplate(3));
        }

        [Fact]
        public void ALibraryWithoutCat4IDAndIs50300TakesThePackage()
        {
            string file = Files.FromSql("Template.sql");
            // The Template table is rebuilt without Cat4ID and Is50300, and TreeNode without
            // BHSet, to match an older library.
            Files.Execute(file, "create table t2 as select ID,Name,ObjectTypeID,FileTypeID,Serial,CategoryID,Cat1ID,Cat2ID,Cat3ID,ObjectStatusID,Data,Inc from template;"
                + "drop table template; alter table t2 rename to template; alter table treenode rename to tn; "
                + "create table TreeNode (ID integer primary key autoincrement, TreeID integer, ParentID integer, SeqNO integer, TreeNodeTypeID integer,"
                + " ImageID integer, NodeName text, TemplateID integer, ObjectID integer, Path text, NodeTag text, Memo text); drop table tn;");
            DataBase library = DataBase.CreateInstance(file);
            library.Upgrade(Package.CreateInstance(Files.FromSql("Package.sql")));
            Assert.Equal("Concrete pour", library.TemplateDataProvider.GetTemplate(3).Name);
            Assert.Equal("Excavation check v2", library.TemplateDataProvider.GetTemplate(1).Name);
            // BHSet exists and holds the package's value after the upgrade, so Upgrade brings the
            // TreeNode table up to the package's columns.
            Assert.Equal("01", library.TreeNodeProvider.GetTreeNodeList(1, true).Rows[1]["BHSet"]);

            // A library with Cat4ID but not yet Is50300 takes the twelve-column forms too.
            string half = Files.FromSql("Template.sql");
            // This copy keeps Cat4ID and drops only Is50300.
            Files.Execute(half, "create table t2 as select ID,Name,ObjectTypeID,FileTypeID,Serial,CategoryID,Cat1ID,Cat2ID,Cat3ID,Cat4ID,ObjectStatusID,Data,Inc from template;"
                + "drop table template; alter table t2 rename to template;");
            DataBase.CreateInstance(half).Upgrade(Package.CreateInstance(Files.FromSql("Package.sql")));
            library = DataBase.CreateInstance(half);
            Assert.Equal("Concrete pour", library.TemplateDataProvider.GetTemplate(3).Name);
            // The updated template's Data is the package's two bytes.
            Assert.Equal(new byte[] { 1, 2 }, library.TemplateDataProvider.GetTemplate(1).Data);
        }

        /// <summary>
        /// NodeName values are collected in row order, so Assert.Equal compares both the names and
        /// their sequence.
        /// </summary>
        internal static string[] Names(DataTable nodes)
        {
            string[] names = new string[nodes.Rows.Count];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = nodes.Rows[i]["NodeName"].ToString();
            }
            return names;
        }
    }
}
