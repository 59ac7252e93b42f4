/*
 * Drives the project tree and document operations end to end: the project record, named trees,
 * folders and their sequence numbers, unique node names, renames, moves, swaps, merges and
 * deletes. It also covers documents made from template-library nodes, user files, copies and
 * summaries. The helpers read nodes back from the store: Node scans tree 1 including the recycle
 * node, and Children sorts a parent's rows by SeqNO. Order assertions therefore test stored SeqNO
 * values, not insertion order. Two tests load a template library from Template.sql; its node names
 * and IDs appear only through the assertions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Informant.DataProvider.Project;
using Informant.DataProvider.Project.Tree;
using Informant.DataProvider.Tree;
using Xunit;

namespace Informant.DataProvider.Tests
{
    public class ProjectTreeTests
    {
        /// <summary>
        /// No-op handler passed for each of the three EventHandler parameters the batch methods
        /// take.
        /// </summary>
        private static readonly EventHandler Ignore = delegate { };

        /// <summary>
        /// Returns the node with the given ID from tree 1, or null once it is deleted. The list
        /// with the true flag is used, which also includes the recycle node.
        /// </summary>
        private static TreeNodeInfo Node(DataBase project, int id)
        {
            foreach (DataRow row in project.TreeNodeProvider.GetTreeNodeList(1, true).Rows)
            {
                if (Convert.ToInt32(row["ID"]) == id)
                {
                    return Parser.ParseFromDataRow<TreeNodeInfo>(row);
                }
            }
            return null;
        }

        private static string[] Children(DataBase project, int parentID)
        {
            // Sorting by SeqNO makes the names follow the stored sibling order.
            DataRow[] rows = project.TreeNodeProvider.GetTreeNodeListByParentID(parentID).Select("", "SeqNO");
            return Array.ConvertAll(rows, r => r["NodeName"].ToString());
        }

        /// <summary>
        /// The template library's tree dragged into a project: returns the project's copy of each template node by name.
        /// </summary>
        private static Dictionary<string, TreeNodeInfo> DragTemplates(DataBase project, Template.DataBase library, int toParentID)
        {
            List<TreeNodeInfo> templateNodes = new List<TreeNodeInfo>();
            foreach (DataRow row in library.TreeNodeProvider.GetTreeNodeList(1, false).Rows)
            {
                templateNodes.Add(Parser.ParseFromDataRow<TreeNodeInfo>(row));
            }
            // The library's nodes are copied under toParentID. The returned rows are indexed by
            // name, so a repeated name would keep only the last row.
            DataTable copied = project.TreeNodeProvider.BatchInsertTreeNodeDragFromTemplate(templateNodes, toParentID, Ignore, Ignore, Ignore);
            Dictionary<string, TreeNodeInfo> byName = new Dictionary<string, TreeNodeInfo>();
            foreach (DataRow row in copied.Rows)
            {
                byName[row["NodeName"].ToString()] = Parser.ParseFromDataRow<TreeNodeInfo>(row);
            }
            return byName;
        }

        [Fact]
        public void TheProjectRecord()
        {
            DataBase project = Files.NewProject();
            // NewProject on a fresh project creates its row; UpdateProjectName then changes the
            // name.
            project.ProjectProvider.NewProject("Bridge");
            project.ProjectProvider.UpdateProjectName("Bridge 2");
            Project.ProjectInfo info = project.ProjectProvider.ProjectInfo;
            Assert.Equal("Bridge 2", info.Name);
            // The project's DBID is taken from the global DBInfo record, and CreateDate is today.
            Assert.Equal(System.DataBase.Instance.DBInfoProvider.DBInfo.DBID, info.DBID);
            Assert.Equal(DateTime.Today, info.CreateDate.Date);
            // NewProject on a project that has its row renames it.
            project.ProjectProvider.NewProject("Bridge 3");
            // Only one project row exists after the second NewProject, and it holds the new name.
            Assert.Equal(1L, Files.Scalar(project.ProjectFile, "select count(*) from project"));
            Assert.Equal("Bridge 3", Files.Scalar(project.ProjectFile, "select name from project"));

            Project.Dict.ProjectInfo unit = project.ProjectInfoDictProvider.GetProjectInfoByToken("XM2");
            // Setting the XM2 project-information value changes ProjectName.
            project.ProjectInfoDictProvider.UpdateProjectInfo(unit.ID, unit.Name, "Unit A");
            Assert.Equal("Unit A", project.ProjectName);
        }

        [Fact]
        public void Trees()
        {
            DataBase project = Files.NewProject();
            TreeProvider trees = project.TreeProvider;
            // The second name differs only in case. Exists ignores case and checks the type, and
            // the list still holds one type-2 tree, so the repeat added no row.
            trees.InsertTree("Archive", 2);
            trees.InsertTree("ARCHIVE", 2);
            Assert.True(trees.Exists("archive", 2));
            Assert.False(trees.Exists("archive", 1));
            Assert.Single(trees.GetTreeList(2).Rows);

            // The clone has the list's columns plus an added long TypeID. The row leaves the first
            // column null and names a type-2 tree.
            DataTable more = trees.GetTreeList(2).Clone();
            more.Columns.Add("TypeID", typeof(long));
            more.Rows.Add(null, "Drawings", 2L);
            trees.InsertTreeData(more);
            Assert.Equal(2, trees.GetTreeList(2).Rows.Count);
            // A full-width apostrophe becomes a plain one, which must still be escaped.
            trees.InsertTree("O＇Neil", 2);
            Assert.True(trees.Exists("o'neil", 2));
        }

        [Fact]
        public void FoldersAndRootFolders()
        {
            DataBase project = Files.NewProject();
            TreeNodeProvider nodes = project.TreeNodeProvider;
            // The full-width name is folded to Root. A root gets ParentID 0, node type 1 and image
            // 1.
            TreeNodeInfo root = nodes.CreateNewRootFolder(1, "Ｒｏｏｔ");
            Assert.Equal("Root", root.NodeName);
            Assert.Equal(0, root.ParentID);
            Assert.Equal(1, root.TreeNodeTypeID);
            Assert.Equal(1, root.ImageID);
            // A null name falls back to 新建文件夹, and the second root takes SeqNO 2.
            TreeNodeInfo second = nodes.CreateNewRootFolder(1, null);
            Assert.Equal("新建文件夹", second.NodeName);
            Assert.Equal(2, second.SeqNO);

            // The bool picks placement. True and the overload without it append: A gets 1, then B
            // gets 2 and the unnamed folder 3. False puts First at 0, ahead of the others, without
            // shifting them.
            TreeNodeInfo a = nodes.CreateNewFolder(root, "A", true);
            TreeNodeInfo first = nodes.CreateNewFolder(root, "First", false);
            TreeNodeInfo b = nodes.CreateNewFolder(root, "B");
            TreeNodeInfo unnamed = nodes.CreateNewFolder(root, null);
            Assert.Equal(new[] { 1, 0, 2, 3 }, new[] { a.SeqNO, first.SeqNO, b.SeqNO, unnamed.SeqNO });
            Assert.Equal(new[] { "First", "A", "B", "新建文件夹" }, Children(project, root.ID));
            // With SeqNO 0 to 3 taken, appending gives 4. The false form gives -1, one below the
            // lowest, and a parent with no children starts at 1.
            Assert.Equal(4, nodes.GetNextSeqNo(root.ID));
            Assert.Equal(4, nodes.GetNextSeqNo(root.ID, true));
            Assert.Equal(-1, nodes.GetNextSeqNo(root.ID, false));
            Assert.Equal(1, nodes.GetNextSeqNo(a.ID, true));

            project.BeginTransaction();
            // A null name becomes 新建文件夹-1 because 新建文件夹 exists under root. The new root gets the
            // same name because a root is already called 新建文件夹.
            TreeNodeInfo inT = nodes.CreateNewFolderT(root, null, true);
            TreeNodeInfo rootT = nodes.CreateNewRootFolderT(1, null);
            // The true flag asks for a whole-name match. With false a part is enough, and no name
            // contains ＇. The next free name is -2, as -1 is now taken.
            Assert.True(nodes.ExistsT(1, root.ID, "新建文件夹-1", true));
            Assert.False(nodes.ExistsT(1, root.ID, "新建＇", false));
            Assert.Equal("新建文件夹-2", nodes.GetNextNewNodeNameT("新建文件夹", root.ID));
            project.Commit();
            project.EndTransaction();
            Assert.Equal("新建文件夹-1", inT.NodeName);
            Assert.Equal("新建文件夹-1", rootT.NodeName);
            // The roots are listed in SeqNO order after the commit.
            Assert.Equal(new[] { "Root", "新建文件夹", "新建文件夹-1" }, Children(project, 0));

            // Whole-name matching ignores case, so a finds A. A part match finds 夹-1 inside
            // 新建文件夹-1, but 夹 alone is no whole name.
            Assert.True(nodes.Exists(1, root.ID, "a", true));
            Assert.True(nodes.Exists(1, root.ID, "夹-1", false));
            Assert.False(nodes.Exists(1, root.ID, "夹", true));
            // The roots come back in the order they were created.
            Assert.Equal(new[] { root.ID, second.ID, rootT.ID }, Array.ConvertAll(nodes.GetRootList(1).Select(), r => Convert.ToInt32(r["ID"])));
        }

        [Fact]
        public void RenamesMovesAndOrder()
        {
            DataBase project = Files.NewProject();
            TreeNodeProvider nodes = project.TreeNodeProvider;
            TreeNodeInfo root = nodes.CreateNewRootFolder(1, "Root");
            TreeNodeInfo a = nodes.CreateNewFolder(root, "A", true);
            TreeNodeInfo b = nodes.CreateNewFolder(root, "B", true);
            TreeNodeInfo c = nodes.CreateNewFolder(root, "C", true);

            // Rename keeps a plain apostrophe. Exists finds it through the full-width form too,
            // both for the whole name and for a part, so lookups fold full-width characters before
            // comparing.
            Assert.Equal("A'1", nodes.Rename(a.ID, "A'1").NodeName);
            Assert.True(nodes.Exists(1, root.ID, "a＇1", true));
            Assert.True(nodes.Exists(1, root.ID, "＇1", false));
            // The proposed name keeps the full-width apostrophe as given and adds -1, because A'1
            // is taken.
            Assert.Equal("A＇1-1", nodes.GetNextNewNodeName("A＇1", root.ID, null));
            // Rename folds the full-width apostrophe to a plain one, and so do both RenameBatch
            // forms.
            Assert.Equal("A'2", nodes.Rename(a.ID, "A＇2").NodeName);
            Assert.Equal("B'2", nodes.RenameBatch(new Dictionary<int, RenameItem> { { b.ID, new RenameItem(b.ID, "B＇2", 2, 1) } }, Ignore, Ignore, Ignore)[b.ID].NodeName);
            Assert.Equal("C'2", nodes.RenameBatch(new Dictionary<int, string> { { c.ID, "C＇2" } }, Ignore, Ignore, Ignore)[c.ID].NodeName);
            // The third RenameItem value becomes the node's SeqNO, 7 here.
            Dictionary<int, TreeNodeInfo> renamed = nodes.RenameBatch(new Dictionary<int, RenameItem> { { b.ID, new RenameItem(b.ID, "B1", 7, 1) } }, Ignore, Ignore, Ignore);
            Assert.Equal(7, renamed[b.ID].SeqNO);
            Dictionary<int, TreeNodeInfo> byName = nodes.RenameBatch(new Dictionary<int, string> { { c.ID, "C1" }, { a.ID, "A1" } }, Ignore, Ignore, Ignore);
            Assert.Equal("C1", byName[c.ID].NodeName);
            // With A1 at 1, C1 at 3 and B1 at 7, the order follows SeqNO, not the order of the
            // renames.
            Assert.Equal(new[] { "A1", "C1", "B1" }, Children(project, root.ID));

            // The moved node is returned with SeqNO 1, and C1 now sorts first among root's
            // children.
            TreeNodeInfo moved = nodes.MoveTreeNodeInSameLevelMode(c.ID, root.ID, 1);
            Assert.Equal(1, moved.SeqNO);
            Assert.Equal(new[] { "C1", "A1", "B1" }, Children(project, root.ID));

            // Both nodes are read again so the swap gets their current SeqNO values rather than
            // those from creation.
            TreeNodeInfo cNow = Node(project, c.ID), bNow = Node(project, b.ID);
            // B1 and C1 trade places and A1 stays in the middle.
            Assert.True(nodes.SwapPosition(cNow, bNow));
            Assert.Equal(new[] { "B1", "A1", "C1" }, Children(project, root.ID));

            TreeNodeInfo other = nodes.CreateNewRootFolder(1, "Other");
            // Nodes under different parents are not swapped.
            Assert.False(nodes.SwapPosition(Node(project, a.ID), other));
            Assert.Equal(new[] { "B1", "A1", "C1" }, Children(project, root.ID));

            // ChangeParent returns the moved node. The batch form takes a map from each node to
            // its new parent, and the three keep their order under Other.
            Assert.Equal(other.ID, nodes.ChangeParent(a.ID, other.ID).ParentID);
            Assert.True(nodes.ChangeParentBatch(new Dictionary<TreeNodeInfo, TreeNodeInfo> { { Node(project, b.ID), other }, { Node(project, c.ID), other } }));
            Assert.Equal(new[] { "A1", "B1", "C1" }, Children(project, other.ID));
            Assert.Empty(Children(project, root.ID));

            // SaveResumePath stores the Path property of each node given.
            List<TreeNodeInfo> withPath = new List<TreeNodeInfo> { Node(project, a.ID) };
            withPath[0].Path = "Root/A1";
            Assert.True(nodes.SaveResumePath(withPath));
            Assert.Equal("Root/A1", Node(project, a.ID).Path);
            // No node carries the tag yet; one inserted with tag in the next test makes this
            // lookup true, ignoring case.
            Assert.False(nodes.Exists(1, "TAG"));

            // Two calls add one recycle node. It appears only in the list with true, not in the
            // list without a flag or the upload list, and it is the third root after Root and
            // Other.
            nodes.InsertRecycleNode(1, 1);
            nodes.InsertRecycleNode(1, 1);
            Assert.Equal(1, nodes.GetTreeNodeList(1, true).Rows.Count - nodes.GetTreeNodeList(1, false).Rows.Count);
            Assert.Equal(nodes.GetTreeNodeList(1, false).Rows.Count, nodes.GetTreeNodeList(1).Rows.Count);
            Assert.Equal(nodes.GetTreeNodeList(1, false).Rows.Count, nodes.GetTreeNodeListForUpload(1).Rows.Count);
            Assert.Equal("回收站", nodes.GetRootList(1).Rows[2]["NodeName"]);
        }

        [Fact]
        public void InsertsMergesAndDeletes()
        {
            DataBase project = Files.NewProject();
            TreeNodeProvider nodes = project.TreeNodeProvider;
            TreeNodeInfo root = nodes.CreateNewRootFolder(1, "Root");
            TreeNodeInfo keep = nodes.CreateNewFolder(root, "Keep", true);
            TreeNodeInfo gone = nodes.CreateNewFolder(root, "Gone", true);
            // Tag, template unique ID and the other values are stored as given; no object is made,
            // so ObjectID is 0.
            TreeNodeInfo plain = nodes.InsertTreeNode(1, gone.ID, 5, 3, 3, "Plain", "T-1", 2, 0, null, "tag");
            Assert.Equal("T-1", plain.TemplateUniqueID);
            Assert.Equal(0, plain.ObjectID);
            Assert.True(nodes.Exists(1, "TAG"));
            // The longer overload also stores BHSet and Memo.
            TreeNodeInfo full = nodes.InsertTreeNode(1, gone.ID, 6, 3, 3, "Full", null, 0, 0, "p", null, "B1", "memo");
            Assert.Equal("B1", full.BHSet);
            Assert.Equal("memo", full.Memo);

            // The user document makes one object, and the raw sheet below makes a second, so the
            // count is 2.
            ObjectDataInfo data = new ObjectDataInfo { Name = "Doc", FileTypeID = 3, Data = new byte[] { 1 } };
            TreeNodeInfo doc = project.InsertUserDocument(gone, data, 3, 1, false);
            project.ObjectAttachProvider.Insert(doc.ObjectID, 1, 1, 1, 1, new byte[] { 9 });
            project.RawObjectProvider.Insert(doc.ObjectID, 1, 4, new byte[] { 7 }, null);
            Assert.Equal(2, project.ObjectProvider.GetCount());

            // Children of the node being merged away move first, then the listed nodes go with their objects.
            Assert.True(nodes.MergeTreeNode(
                new Dictionary<TreeNodeInfo, TreeNodeInfo> { { plain, keep }, { full, keep } },
                new List<TreeNodeInfo> { Node(project, gone.ID), Node(project, doc.ID) }));
            // Plain and Full keep their order under Keep. Gone is deleted, and so are both
            // objects, the attachment and the raw sheet, because they belong to the deleted
            // document.
            Assert.Equal(new[] { "Plain", "Full" }, Children(project, keep.ID));
            Assert.Null(Node(project, gone.ID));
            Assert.Equal(0, project.ObjectProvider.GetCount());
            Assert.Equal(0, project.ObjectAttachProvider.GetObjectAttachList().Rows.Count);
            Assert.Equal(0, project.RawObjectProvider.GetRawObjectList().Rows.Count);

            // Deleting Plain leaves Full as Keep's only child.
            Assert.True(nodes.DeleteTreeNodeBatch(new List<TreeNodeInfo> { Node(project, plain.ID) }));
            Assert.Equal(new[] { "Full" }, Children(project, keep.ID));

            // A row with the list's schema sets TreeID, ParentID, SeqNO and NodeName as long and
            // string values. InsertTreeNodeData stores it, and SeqNO 9 places it after Full.
            DataTable data2 = nodes.GetTreeNodeListByParentID(keep.ID).Clone();
            data2.Rows.Add(data2.NewRow());
            data2.Rows[0]["TreeID"] = 1L;
            data2.Rows[0]["ParentID"] = (long)keep.ID;
            data2.Rows[0]["SeqNO"] = 9L;
            data2.Rows[0]["NodeName"] = "Loaded";
            nodes.InsertTreeNodeData(data2);
            Assert.Equal(new[] { "Full", "Loaded" }, Children(project, keep.ID));
            // Full is taken under Keep, so the next free name is Full-1.
            Assert.Equal("Full-1", nodes.GetNextNewNodeName("Full", keep.ID, null));
        }

        [Fact]
        public void DocumentsFromATemplateLibrary()
        {
            DataBase project = Files.NewProject();
            // The library's tree holds a Foundations folder with Excavation check and Site diary
            // under it.
            Template.DataBase library = Template.DataBase.CreateInstance(Files.FromSql("Template.sql"));
            TreeNodeInfo root = project.TreeNodeProvider.CreateNewRootFolder(1, "Root");
            Dictionary<string, TreeNodeInfo> dragged = DragTemplates(project, library, root.ID);
            Assert.Equal(new[] { "Foundations" }, Children(project, root.ID));
            TreeNodeInfo foundations = dragged["Foundations"];
            Assert.Equal(new[] { "Excavation check", "Site diary" }, Children(project, foundations.ID));
            Assert.Equal("TPL-A", dragged["Site diary"].TemplateUniqueID);
            // The project copies keep each template node's unique ID and BHSet.
            Assert.Equal("P;Q", dragged["Excavation check"].BHSet);

            TreeNodeInfo check = dragged["Excavation check"];
            Template.TemplateDataInfo checkTemplate = library.TemplateDataProvider.GetTemplate(check.TemplateID);
            // Documents go under the template node and are named from the given base with -1, -2
            // and so on. Their SeqNO counts from 1 under that node.
            TreeNodeInfo doc1 = project.CreateNewDocFromTemplate(check, checkTemplate, "010101", "Check", true, 5);
            TreeNodeInfo doc2 = project.CreateNewDocFromTemplate(check, checkTemplate, "Check", false, 5);
            Assert.Equal("Check-1", doc1.NodeName);
            Assert.Equal("Check-2", doc2.NodeName);
            Assert.Equal(check.ID, doc1.ParentID);
            Assert.Equal(new[] { 1, 2 }, new[] { doc1.SeqNO, doc2.SeqNO });
            // Documents get node type 3. ImageID 9, TemplateID 1 and a Memo equal to the template
            // node's name are set on them.
            Assert.Equal(3, doc1.TreeNodeTypeID);
            Assert.Equal(9, doc1.ImageID);
            Assert.Equal(1, doc1.TemplateID);
            Assert.Equal("Excavation check", doc1.Memo);
            ObjectDataInfo obj1 = project.ObjectProvider.GetObjectDataInfoByID(doc1.ObjectID);
            // The object copies the template's Data and carries Inc {10, 11}, the given Cat3Token
            // and Cat4ID 1. True marks it a part summary, 5 becomes UserID, and the status is 2.
            Assert.Equal(checkTemplate.Data, obj1.Data);
            Assert.Equal(new byte[] { 10, 11 }, obj1.Inc);
            Assert.Equal("010101", obj1.Cat3Token);
            Assert.Equal(1, obj1.Cat4ID);
            Assert.True(obj1.Is50300);
            Assert.True(obj1.IsPartSummary);
            Assert.Equal(5, obj1.UserID);
            Assert.Equal(2, obj1.ObjectStatusID);
            // The older form keeps what the template and its node carry, as the full form does.
            ObjectDataInfo obj2 = project.ObjectProvider.GetObjectDataInfoByID(doc2.ObjectID);
            // The false flag leaves IsPartSummary unset.
            Assert.False(obj2.IsPartSummary);
            Assert.Equal(1, obj2.Cat4ID);
            Assert.True(obj2.Is50300);
            Assert.Equal("Excavation check", doc2.Memo);

            TreeNodeInfo diary = dragged["Site diary"];
            Template.TemplateDataInfo diaryTemplate = library.TemplateDataProvider.GetTemplate(diary.TemplateID);
            // Each call adds the 2 documents asked for, named Diary-n and counting on from those
            // already there, so two calls give Diary-1 to Diary-4.
            List<TreeNodeInfo> batch = project.CreateNewDocFromTemplateBatch(diary, diaryTemplate, "", false, 1, "Diary", 2, Ignore, Ignore, Ignore);
            List<TreeNodeInfo> batch2 = project.CreateNewDocFromTemplateBatch(diary, diaryTemplate, false, 1, "Diary", 2, Ignore, Ignore, Ignore);
            Assert.Equal(new[] { "Diary-1", "Diary-2", "Diary-3", "Diary-4" }, Children(project, diary.ID));
            Assert.Equal(4, batch[0].ImageID);
            Assert.Equal(2, batch2.Count);
            Assert.Equal("Site diary", batch2[0].Memo);
        }

        [Fact]
        public void DocumentsNamedFromAFormsTree()
        {
            DataBase project = Files.NewProject();
            Template.DataBase library = Template.DataBase.CreateInstance(Files.FromSql("Template.sql"));
            TreeNodeInfo check = DragTemplates(project, library, project.TreeNodeProvider.CreateNewRootFolder(1, "Root").ID)["Excavation check"];
            Template.TemplateDataInfo template = library.TemplateDataProvider.GetTemplate(check.TemplateID);

            // The WinForms nodes supply the names. Nodes tagged part become documents. The node
            // tagged folder becomes a folder, and its untagged children become documents inside
            // it.
            TreeNodeCollection names = new TreeNode().Nodes;
            names.Add(new TreeNode("Pit") { Tag = "part" });
            TreeNode folder = new TreeNode("Zone 1") { Tag = "folder" };
            folder.Nodes.Add("Pit");
            folder.Nodes.Add("Pit");
            names.Add(folder);
            names.Add(new TreeNode("Pit") { Tag = "part" });
            List<string> seen = new List<string>();
            // The handler records each document's text, so seen holds one entry for each of the
            // four documents.
            DataBase.MyEventHandler before = delegate (ref Template.TemplateDataInfo data, string text, bool removeExample, bool autoFill) { seen.Add(text); };

            // The 5 after names is the expected count; it matches the four documents plus the
            // folder.
            List<TreeNodeInfo> made = project.CreateNewDocFromTemplateBatchWithInName(check, template, true, 1, names, 5, false, false, before, Ignore, Ignore, Ignore);
            Assert.Equal(5, made.Count);
            Assert.Equal(new[] { "Pit", "Pit", "Pit", "Pit" }, seen.ToArray());
            // Folders go before the first sibling, documents after the last.
            Assert.Equal(new[] { "Zone 1", "Pit", "Pit-1" }, Children(project, check.ID));
            // Results follow the input order: made[1] is the folder, and made[2] is its first
            // document.
            TreeNodeInfo zone = made[1];
            Assert.Equal(1, zone.TreeNodeTypeID);
            // Names are made unique per parent: the two Pits inside Zone 1 become Pit and Pit-1,
            // as do the two at the top.
            Assert.Equal(new[] { "Pit", "Pit-1" }, Children(project, zone.ID));
            // A document inside the folder gets Cat3Token 010101 although this call passes no
            // token.
            Assert.Equal("010101", project.ObjectProvider.GetObjectDataInfoByID(made[2].ObjectID).Cat3Token);

            // A count that does not match what was made rolls everything back.
            int before2 = project.ObjectProvider.GetCount();
            Assert.Empty(project.CreateNewDocFromTemplateBatchWithInName(check, template, true, 1, names, 1, false, false, before, Ignore, Ignore, Ignore));
            // The object count is unchanged, so objects made before the count check are gone too.
            Assert.Equal(before2, project.ObjectProvider.GetCount());
        }

        [Fact]
        public void UserDocumentsAndCopies()
        {
            DataBase project = Files.NewProject();
            TreeNodeProvider nodes = project.TreeNodeProvider;
            TreeNodeInfo root = nodes.CreateNewRootFolder(1, "Root");
            TreeNodeInfo target = nodes.CreateNewRootFolder(1, "Target");
            ObjectDataInfo data = new ObjectDataInfo { Name = "Photo", FileTypeID = 3, Data = new byte[] { 4, 5 } };
            // User documents are named user-, the object name and -n, and get node type 3. With
            // true the node goes to the root with ParentID 0 instead of under root.
            TreeNodeInfo user = project.InsertUserDocument(root, data, 5, 2, false);
            Assert.Equal("user-Photo-1", user.NodeName);
            Assert.Equal(3, user.TreeNodeTypeID);
            TreeNodeInfo atRoot = project.InsertUserDocument(root, data, 5, 2, true);
            Assert.Equal(0, atRoot.ParentID);
            project.ObjectAttachProvider.Insert(user.ObjectID, 2, 3, 1, 1, new byte[] { 8 });

            // The copy goes under the same parent and takes the next free number, -2, as -1 is
            // taken. It gets a new object with the same data and attachment.
            TreeNodeInfo copy = project.CopyDocument(user, 3);
            Assert.Equal(root.ID, copy.ParentID);
            Assert.Equal("user-Photo-2", copy.NodeName);
            Assert.NotEqual(user.ObjectID, copy.ObjectID);
            Assert.Equal(new byte[] { 4, 5 }, project.ObjectProvider.GetObjectDataInfoByID(copy.ObjectID).Data);
            Assert.Equal(new byte[] { 8 }, project.ObjectAttachProvider.GetAttach(copy.ObjectID, 2, 3, 1).Data);

            // A copy of Doc-3 is named Doc-1: the copy counts from the first free number under the
            // base name.
            TreeNodeInfo named = nodes.Rename(project.InsertUserDocument(root, data, 5, 2, false).ID, "Doc-3");
            Assert.Equal("Doc-1", project.CopyDocument(named, 1).NodeName);

            TreeNodeInfo scan = nodes.InsertTreeNode(1, root.ID, 9, 1, 1, "Scan", null, 0, 0, null, null, null, "scanned 2021");
            // Copy takes only what the TNodeInfo tree lists, here root with user and scan, not the
            // other children stored under root.
            TNodeInfo tree = new TNodeInfo(Node(project, root.ID));
            tree.Nodes.Add(new TNodeInfo(Node(project, user.ID)));
            tree.Nodes.Add(new TNodeInfo(Node(project, scan.ID)));
            List<TNodeInfo> copied = project.Copy(new List<TNodeInfo> { tree }, target, 4);
            Assert.Single(copied);
            // The copy keeps the name Root under Target, where no sibling has it. Children keep
            // their names and Memo, and the document gets a new object carrying the attachment.
            Assert.Equal("Root", copied[0].NodeName);
            Assert.Equal(target.ID, copied[0].ParentID);
            Assert.Equal(new[] { "user-Photo-1", "Scan" }, Children(project, copied[0].ID));
            Assert.Equal("scanned 2021", Node(project, copied[0].Nodes[1].ID).Memo);
            TreeNodeInfo copiedDoc = copied[0].Nodes[0];
            Assert.NotEqual(user.ObjectID, copiedDoc.ObjectID);
            Assert.Equal(new byte[] { 8 }, project.ObjectAttachProvider.GetAttach(copiedDoc.ObjectID, 2, 3, 1).Data);
            // A second copy of Root under Target becomes Root-1.
            Assert.Equal("Root-1", project.Copy(new List<TNodeInfo> { new TNodeInfo(Node(project, root.ID)) }, target, 4)[0].NodeName);
            // A node deleted after it was picked up fails the copy part-way: nothing is kept or returned.
            TNodeInfo deleted = new TNodeInfo(Node(project, named.ID));
            Assert.True(nodes.DeleteTreeNodeBatch(new List<TreeNodeInfo> { Node(project, named.ID) }));
            Assert.Empty(project.Copy(new List<TNodeInfo> { new TNodeInfo(Node(project, scan.ID)), deleted }, target, 4));
            // Target still holds only Root and Root-1, so the Scan copy made before the failure is
            // gone too.
            Assert.Equal(new[] { "Root", "Root-1" }, Children(project, target.ID));
            // A full-width apostrophe in the object name stays full-width in the node name, unlike
            // in Rename.
            Assert.Equal("user-O＇Neil-1", project.InsertUserDocument(root, new ObjectDataInfo { Name = "O＇Neil", FileTypeID = 3, Data = new byte[] { 1 } }, 5, 2, false).NodeName);
        }

        [Fact]
        public void SummaryDocumentsAndQueries()
        {
            DataBase project = Files.NewProject();
            TreeNodeInfo root = project.TreeNodeProvider.CreateNewRootFolder(1, "Root");
            ObjectDataInfo part = new ObjectDataInfo { Name = "Part", CategoryID = 2, Cat1ID = 1, Cat2ID = 2, Cat3ID = 2, ObjectTypeID = 1, Data = new byte[] { 1 } };

            // The prefix is put in brackets before the name. Summary nodes get node type 5 and
            // image 9. True appends at SeqNO 1, while the false overload puts sum2 at 0 and stores
            // its last argument, 4, as S_Flag.
            TreeNodeInfo sum1 = project.CreateSummaryDoc("TPL-A", 1, root.ID, part, "Steel", "Sum", 1, true);
            TreeNodeInfo sum2 = project.CreateSummaryDoc("TPL-A", 1, root.ID, part, "Sum", 1, false, 4);
            Assert.Equal("[Steel]Sum-1", sum1.NodeName);
            // The probe matches names ending in "Sum-1", so the prefixed summary counts.
            Assert.Equal("Sum-2", sum2.NodeName);
            Assert.Equal(new[] { 5, 9, 1 }, new[] { sum1.TreeNodeTypeID, sum1.ImageID, sum1.SeqNO });
            Assert.Equal(0, sum2.SeqNO);
            Assert.Equal(4, project.ObjectProvider.GetObjectDataInfoByID(sum2.ObjectID).S_Flag);
            // GetNextSFlag returns 5 after 4 was stored for sum2.
            Assert.Equal(5, project.ObjectProvider.GetNextSFlag());

            project.BeginTransaction();
            // A null prefix leaves the name bare, and the count goes on to Sum-3.
            TreeNodeInfo sum3 = project.CreateSummaryDocT("TPL-A", 1, root.ID, part, null, "Sum", 1, true);
            Assert.Equal("Sum-3", sum3.NodeName);
            // Inside the transaction, HasJYBT and GetCat3ItemsT already see all three summaries.
            Assert.True(project.ObjectProvider.HasJYBT(2, 2));
            Assert.Equal(3, project.ObjectProvider.GetCat3ItemsT(2, 2).Rows.Count);
            project.Commit();
            project.EndTransaction();

            ObjectDataProvider objects = project.ObjectProvider;
            // Part has CategoryID 2 and Cat1, Cat2 and Cat3 IDs 1, 2 and 2, so each (2, id) query
            // finds all three summaries and GetCat1Items(2, 2) finds none. Each distinct-ID query
            // returns one row. Adding 4 as a third argument narrows the result to one row.
            Assert.Equal(3, objects.GetCat3Items(2, 2).Rows.Count);
            Assert.Equal(3, objects.GetCat2Items(2, 2).Rows.Count);
            Assert.Equal(3, objects.GetCat1Items(2, 1).Rows.Count);
            Assert.Equal(0, objects.GetCat1Items(2, 2).Rows.Count);
            Assert.Equal(3, objects.GetCat1Items(1).Rows.Count);
            Assert.Equal(1, objects.GetCat1Items(2, 1, 4).Rows.Count);
            Assert.Equal(3, objects.GetAllPartSummaryCells().Rows.Count);
            Assert.Single(objects.GetAllCat1ID(2).Rows);
            Assert.Single(objects.GetAllCat2ID(2).Rows);
            Assert.Single(objects.GetAllCat3ID(2).Rows);
            Assert.Single(objects.GetCat2IDsByCat1ID(2, 1).Rows);
            Assert.Single(objects.GetCat3IDsByCat1ID(2, 1).Rows);
            Assert.Single(objects.GetCat3IDsByCat2ID(2, 2).Rows);
            Assert.Equal(0, objects.GetCat3Items("TPL-A", 1, 2).Rows.Count);
            Assert.Equal(2, objects.GetGB50300OrderNO(sum2.ObjectID, 2));
            Assert.False(objects.HasJYBT(2, 9));

            // These T queries only read, and the transaction is ended with Rollback.
            project.BeginTransaction();
            Assert.Equal(1, objects.GetCat2ItemsT(2, 2, 4).Rows.Count);
            Assert.Equal(1, objects.GetCat1ItemsT(2, 1, 4).Rows.Count);
            project.Rollback();
            project.EndTransaction();

            // The node is made for an existing object and appended after the other summaries at
            // SeqNO 3, with node type 5 and image 9.
            TreeNodeInfo inserted = project.TreeNodeProvider.InsertSummaryTreeNode("TPL-A", 1, root.ID, "Loose", sum1.ObjectID);
            Assert.Equal(new[] { 5, 9, 3 }, new[] { inserted.TreeNodeTypeID, inserted.ImageID, inserted.SeqNO });
        }

        [Fact]
        public void RollbackAfterCreateSummaryDocTLeavesNoNode()
        {
            DataBase project = Files.NewProject();
            TreeNodeInfo root = project.TreeNodeProvider.CreateNewRootFolder(1, "Root");
            project.BeginTransaction();
            // Rollback undoes both the node and the object that CreateSummaryDocT made, leaving
            // root empty and no objects.
            Assert.NotNull(project.CreateSummaryDocT("TPL-A", 1, root.ID, new ObjectDataInfo { Name = "S" }, null, "Sum", 1, true));
            project.Rollback();
            project.EndTransaction();
            Assert.Empty(Children(project, root.ID));
            Assert.Equal(0, project.ObjectProvider.GetCount());
        }
    }
}
