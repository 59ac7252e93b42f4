/*
 * Exports a small project into a separate database file and imports it elsewhere. Source builds
 * the project, Export copies its rows into the export DataSet and writes the file, and Roots turns
 * the exported flat node table back into the trees that Import takes. The tests check ids, sibling
 * order and memo carried across, rewriting of an existing node, matching of folder names that
 * differ only in case, rollback of a failed export, and upgrading an old project file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Informant.DataProvider.Project;
using Informant.DataProvider.Tree;
using Xunit;

namespace Informant.DataProvider.Tests
{
    public class ExportImportTests
    {
        /// <summary>
        /// A no-op delegate passed for each of Export's three event handlers.
        /// </summary>
        private static readonly EventHandler Ignore = delegate { };

        /// <summary>
        /// A project with a folder holding one document that has an attachment and a raw record.
        /// </summary>
        private static DataBase Source(out TreeNodeInfo folder, out TreeNodeInfo doc)
        {
            DataBase project = Files.NewProject();
            folder = project.TreeNodeProvider.CreateNewRootFolder(1, "Part");
            // The document's ObjectID ties the attachment and the raw record below to it. The 1,
            // 2, 1 after it in the attachment insert are the key GetAttach reads it back by later.
            doc = project.InsertUserDocument(folder, new ObjectDataInfo { Name = "Doc", FileTypeID = 3, Data = new byte[] { 1, 2 } }, 3, 1, false);
            project.ObjectAttachProvider.Insert(doc.ObjectID, 1, 2, 1, 5, new byte[] { 7 });
            project.RawObjectProvider.Insert(doc.ObjectID, 1, 9, new byte[] { 3 }, new byte[] { 4 });
            return project;
        }

        /// <summary>
        /// The export DataSet arrives with four TableList rows and empty data tables. The helper
        /// fills them with every row of tree 1, every object, attachment and raw record, then
        /// writes the set to a new file. ImportRow keeps the Unchanged state of the loaded rows.
        /// </summary>
        private static string Export(DataBase project)
        {
            DataSet ds = project.GetExportDataSet();
            Assert.Equal(new[] { 4, 0, 0, 0, 0 }, new[] { ds.Tables["TableList"].Rows.Count, ds.Tables["TreeNode"].Rows.Count, ds.Tables["Object"].Rows.Count, ds.Tables["ObjectAttach"].Rows.Count, ds.Tables["RawObject"].Rows.Count });
            foreach (DataRow row in project.TreeNodeProvider.GetTreeNodeList(1, false).Rows) ds.Tables["TreeNode"].ImportRow(row);
            foreach (DataRow row in project.ObjectProvider.GetObjectList().Rows) ds.Tables["Object"].ImportRow(row);
            foreach (DataRow row in project.ObjectAttachProvider.GetObjectAttachList().Rows) ds.Tables["ObjectAttach"].ImportRow(row);
            foreach (DataRow row in project.RawObjectProvider.GetRawObjectList().Rows) ds.Tables["RawObject"].ImportRow(row);
            string file = Path.Combine(Files.NewFolder(), "export.db");
            ExportImportProvider.CreateInstance(file).Export(ds, Ignore, Ignore, Ignore);
            return file;
        }

        /// <summary>
        /// Two passes are needed. The first maps every node by ID, so a child listed before its
        /// parent still finds it. The second hangs each node on its parent, or makes it a root when
        /// its parent isn't in the table. For example, folder 1 under 0 and a document under 1 give
        /// one root with one child.
        /// </summary>
        private static List<TNodeInfo> Roots(DataTable nodes)
        {
            Dictionary<int, TNodeInfo> byID = new Dictionary<int, TNodeInfo>();
            foreach (DataRow row in nodes.Rows)
            {
                TNodeInfo node = new TNodeInfo(Parser.ParseFromDataRow<TreeNodeInfo>(row));
                byID[node.ID] = node;
            }
            List<TNodeInfo> roots = new List<TNodeInfo>();
            foreach (DataRow row in nodes.Rows)
            {
                TNodeInfo node = byID[Convert.ToInt32(row["ID"])];
                if (byID.ContainsKey(node.ParentID)) byID[node.ParentID].Nodes.Add(node); else roots.Add(node);
            }
            return roots;
        }

        [Fact]
        public void MovesNodesIntoAnotherProject()
        {
            TreeNodeInfo folder, doc;
            DataBase source = Source(out folder, out doc);
            DataSet tables = source.GetTables();
            Assert.Null(tables.Tables["ObjectAttach"]);
            Assert.Equal(0, tables.Tables["TreeNode"].Rows.Count);
            Assert.Single(tables.Tables["Tree"].Rows);

            // Every node gets the same memo straight through SQL, so the test can check that the
            // memo survives export and import.
            Files.Execute(source.ProjectFile, "update treenode set memo='two samples'");
            string file = Export(source);
            ExportImportProvider export = ExportImportProvider.CreateInstance(file);
            Assert.Equal(2, export.GetTreeNodeList(1).Rows.Count);
            Assert.Equal(2, export.GetObjectList().Rows.Count);
            Assert.Equal(doc.ObjectID, Convert.ToInt32(export.GetObjectAttachList().Rows[0]["ObjectID"]));
            Assert.Equal(new byte[] { 3 }, export.GetRawObjectList().Rows[0]["Data"]);
            // The exported tables keep their ids: autoincrement was taken out.
            Assert.DoesNotContain("autoincrement", Files.Scalar(file, "select sql from sqlite_master where name='Object'").ToString());

            DataBase target = Files.NewProject();
            // This folder takes the first place under the root, so the imported folder is expected
            // at SeqNO 2.
            target.TreeNodeProvider.CreateNewRootFolder(1, "Existing");
            int raised = 0;
            // The handler counts raises; the test expects one for the whole import, with both
            // object rows passed in.
            export.OnBeforeImport += delegate (DataTable objects, DataTable raws) { raised++; Assert.Equal(2, objects.Rows.Count); };
            // The 8 is expected back as the imported object's UserID, and false leaves existing
            // nodes untouched.
            List<TNodeInfo> imported = export.Import(Roots(export.GetTreeNodeList(1)), target, 8, 0, false);
            Assert.Equal(1, raised);
            TNodeInfo part = Assert.Single(imported);
            Assert.Equal("Part", part.NodeName);
            Assert.Equal(2, part.SeqNO);
            TNodeInfo importedDoc = Assert.Single(part.Nodes);
            Assert.Equal(doc.NodeName, importedDoc.NodeName);
            Assert.Equal("two samples", importedDoc.Memo);
            ObjectDataInfo obj = target.ObjectProvider.GetObjectDataInfoByID(importedDoc.ObjectID);
            Assert.Equal(new byte[] { 1, 2 }, obj.Data);
            Assert.Equal(8, obj.UserID);
            Assert.Equal(new byte[] { 7 }, target.ObjectAttachProvider.GetAttach(importedDoc.ObjectID, 1, 2, 1).Data);
            Assert.Equal(new byte[] { 3 }, target.RawObjectProvider.GetRawObject(importedDoc.ObjectID, 1).Data);
        }

        [Fact]
        public void ImportWithRewriteGivesAnExistingNodeTheImportedData()
        {
            TreeNodeInfo folder, doc;
            string file = Export(Source(out folder, out doc));

            TreeNodeInfo targetFolder, targetDoc;
            DataBase target = Source(out targetFolder, out targetDoc);
            // The target was built like the source, so its document is changed to tell it apart:
            // new data 9, 9, 9 and an extra attachment under key 8, 8, 1.
            target.ObjectProvider.SaveObjectData(targetDoc.ObjectID, new byte[] { 9, 9, 9 });
            target.ObjectAttachProvider.Insert(targetDoc.ObjectID, 8, 8, 1, 5, new byte[] { 8 });
            ExportImportProvider export = ExportImportProvider.CreateInstance(file);

            // Without rewrite the existing node keeps its data.
            Assert.Empty(export.Import(Roots(export.GetTreeNodeList(1)), target, 1, 0, false));
            Assert.Equal(new byte[] { 9, 9, 9 }, target.ObjectProvider.GetObjectDataInfoByID(targetDoc.ObjectID).Data);

            // With rewrite the test expects no new nodes. The matched document takes the imported
            // data 1, 2, loses the extra attachment, and keeps one raw record.
            Assert.Empty(export.Import(Roots(export.GetTreeNodeList(1)), target, 1, 0, true));
            Assert.Equal(new byte[] { 1, 2 }, target.ObjectProvider.GetObjectDataInfoByID(targetDoc.ObjectID).Data);
            Assert.Null(target.ObjectAttachProvider.GetAttach(targetDoc.ObjectID, 8, 8, 1));
            Assert.Equal(new byte[] { 7 }, target.ObjectAttachProvider.GetAttach(targetDoc.ObjectID, 1, 2, 1).Data);
            Assert.Single(target.RawObjectProvider.GetRawObjectList().Rows);
            Assert.Equal(2, target.TreeNodeProvider.GetTreeNodeList(1, false).Rows.Count);

            // A folder whose name differs only in case takes the imported folder's nodes.
            DataBase other = Files.NewProject();
            TreeNodeInfo upper = other.TreeNodeProvider.CreateNewRootFolder(1, "PART");
            Assert.Empty(export.Import(Roots(export.GetTreeNodeList(1)), other, 1, 0, false));
            // The document is expected as the only child of the existing upper-case folder.
            DataRow moved = (DataRow)Assert.Single(other.TreeNodeProvider.GetTreeNodeListByParentID(upper.ID).Rows);
            Assert.Equal(doc.NodeName, moved["NodeName"]);
        }

        [Fact]
        public void AnExportThatFailsPartWayLeavesNoTable()
        {
            TreeNodeInfo folder, doc;
            DataBase source = Source(out folder, out doc);
            DataSet ds = source.GetExportDataSet();
            foreach (DataRow row in source.ObjectProvider.GetObjectList().Rows) ds.Tables["Object"].ImportRow(row);
            // A row added by hand is already Added, which the export cannot mark again.
            ds.Tables["RawObject"].Rows.Add(1, 1, 1, 1);
            string file = Path.Combine(Files.NewFolder(), "export.db");
            // Any exception type satisfies ThrowsAny.
            Assert.ThrowsAny<Exception>(() => ExportImportProvider.CreateInstance(file).Export(ds, Ignore, Ignore, Ignore));
            // A count of 0 means no table was left in the file, including those begun before the
            // failure.
            Assert.Equal(0L, Files.Scalar(file, "select count(*) from sqlite_master"));
        }

        [Fact]
        public void BringsAnOlderProjectFileUpToDate()
        {
            string file = Files.FromSql("OldProject.sql");
            DataBase old = DataBase.CreateInstance(file);
            string log;
            Assert.True(old.UpgradeDataBase(out log));
            // Lines are split on CRLF with empty entries removed, so the trailing CRLF adds no
            // empty ninth or tenth entry.
            Assert.Equal(9, log.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Length);
            Assert.StartsWith("升级工程库文件：" + file + "；添加ObjectAttach表。\r\n", log);
            Assert.EndsWith("NewToken字段。\r\n", log);
            Assert.Equal(2L, Files.Scalar(file, "select count(*) from sqlite_master where name in ('ObjectAttach','RawObject')"));
            Assert.Equal("XM-DWGCMC", old.ProjectInfoDictProvider.GetProjectInfoByToken("XM2").NewToken);
            Assert.Equal("Old unit", old.ProjectName);
            // The test checks this count again after the second run to show that no dictionary
            // rows were duplicated.
            Assert.Equal(22L, Files.Scalar(file, "select count(*) from projectinfodict"));
            // The two strings after the nulls fill columns the upgrade added; the memo "M" is read
            // back.
            TreeNodeInfo node = old.TreeNodeProvider.InsertTreeNode(1, 0, 2, 1, 1, "New", null, 0, 0, null, null, "B", "M");
            Assert.Equal("M", node.Memo);
            // These fields are written and read back to show that the upgraded object table takes
            // them.
            ObjectDataInfo obj = old.ObjectProvider.InsertObject(new ObjectDataInfo { Name = "O", Cat4ID = 2, Cat3Token = "t", S_Flag = 3, Is50300 = true }, false, 1);
            Assert.Equal(new[] { 2, 3 }, new[] { obj.Cat4ID, obj.S_Flag });
            Assert.True(obj.Is50300);

            // A second run, like a run on a current file, changes nothing.
            Assert.True(old.UpgradeDataBase(out log));
            // A null log means the second run found nothing to upgrade.
            Assert.Null(log);
            Assert.Equal(22L, Files.Scalar(file, "select count(*) from projectinfodict"));
            // A freshly made project also needs no upgrade.
            Assert.True(Files.NewProject().UpgradeDataBase(out log));
            Assert.Null(log);
        }
    }
}
