/*
 * Exercises the per-project data providers of a DataBase made by Files.NewProject: objects with
 * their Data and Inc blobs, cell attachments, raw-record sheets that own objects, object pointers,
 * and the project-information and local-variable dictionaries. Each test starts from a fresh
 * project, so counts and IDs start from empty. Most assertions compare a returned info object with
 * a fresh read from the store. Variants ending in T are called only between BeginTransaction and
 * Commit or Rollback, followed by EndTransaction.
 */
using System;
using System.Data;
using System.IO;
using Informant.DataProvider.Project;
using Informant.DataProvider.Project.Dict;
using Informant.DataProvider.Tree;
using Xunit;

namespace Informant.DataProvider.Tests
{
    public class ProjectDataTests
    {
        /// <summary>
        /// A 1200-byte payload shared by every inserted object, including file type 2, where
        /// SaveObjectData refuses 999 bytes.
        /// </summary>
        private static readonly byte[] Cell = new byte[1200];

        /// <summary>
        /// Inserts an object named Doc with the given file type and the Cell payload as user 3, and
        /// returns what InsertObject gives back; callers use its assigned ID.
        /// </summary>
        private static ObjectDataInfo NewObject(DataBase project, int fileTypeID)
        {
            ObjectDataInfo data = new ObjectDataInfo { Name = "Doc", FileTypeID = fileTypeID, ObjectTypeID = 1, CategoryID = 2, Data = Cell };
            return project.ObjectProvider.InsertObject(data, false, 3);
        }

        [Fact]
        public void ObjectData()
        {
            DataBase project = Files.NewProject();
            project.ProjectProvider.NewProject("P");
            ObjectDataProvider objects = project.ObjectProvider;
            // One second before now, so every object inserted below falls on or after this
            // threshold.
            DateTime start = DateTime.Now.AddSeconds(-1);
            ObjectDataInfo first = NewObject(project, 1);
            Assert.Equal(Cell, first.Data);
            Assert.Equal(3, first.UserID);
            // With true, the extra integer 7 is stored as S_Flag and the object is marked as a
            // part summary.
            ObjectDataInfo summary = objects.InsertObject(new ObjectDataInfo { Name = "S", ObjectTypeID = 2, CategoryID = 2 }, true, 4, 7, null);
            Assert.True(summary.IsPartSummary);
            Assert.Equal(7, summary.S_Flag);
            // InsertObjectA stores its second integer argument, 2, as S_Flag.
            ObjectDataInfo a = objects.InsertObjectA(new ObjectDataInfo { Name = "A", ObjectTypeID = 1, CategoryID = 5 }, 1, 2, false);
            Assert.Equal(2, a.S_Flag);

            byte[] saved = new byte[1500];
            saved[0] = 42;
            Assert.True(objects.SaveObjectData(first.ID, saved));
            Assert.True(objects.SaveIncData(first.ID, new byte[] { 5 }));
            ObjectDataInfo reread = objects.GetObjectDataInfoByID(first.ID);
            Assert.Equal(saved, reread.Data);
            Assert.Equal(new byte[] { 5 }, reread.Inc);
            Assert.True(reread.LastModifyDate >= first.LastModifyDate);
            // Saving an object also stamps the project record, so the project's LastModifyDate
            // equals the object's.
            Assert.Equal(reread.LastModifyDate, project.ProjectProvider.ProjectInfo.LastModifyDate);

            // The T variants run inside the explicit transaction; the Inc value written there is
            // visible after the commit.
            project.BeginTransaction();
            Assert.True(objects.SaveObjectDataT(first.ID, Cell));
            Assert.True(objects.SaveIncDataT(first.ID, new byte[] { 6 }));
            project.Commit();
            project.EndTransaction();
            Assert.Equal(new byte[] { 6 }, objects.GetObjectDataInfoByID(first.ID).Inc);

            // Editing a row of the full list and passing the table back writes the change to the
            // store.
            DataTable all = objects.GetObjectList();
            all.Rows[0]["Name"] = "Renamed";
            Assert.True(objects.SaveObjectDatas(all));
            Assert.Equal("Renamed", objects.GetObjectDataInfoByID(first.ID).Name);

            // Three objects exist: first, summary and a. Only first and summary have CategoryID 2.
            Assert.Equal(3, objects.GetCount());
            Assert.Equal(3, objects.GetObjectListByLastModifyDate(start).Rows.Count);
            // A threshold a minute ahead matches nothing.
            Assert.Equal(0, objects.GetObjectListByLastModifyDate(DateTime.Now.AddMinutes(1)).Rows.Count);
            Assert.Equal(2, objects.GetObjectsByCategoryID(2).Rows.Count);
            Assert.Equal(2, objects.GetAllCellCount());
            Assert.Equal(2, objects.GetAllCells().Rows.Count);
            // An unknown ID gives null rather than throwing.
            Assert.Null(objects.GetObjectDataInfoByID(999));
        }

        /// <summary>
        /// Data length rules depend on the file type. For type 2, 999 bytes throws and the stored
        /// Data stays Cell. Type 3 accepts a single byte, and an unknown ID throws.
        /// </summary>
        [Fact]
        public void SaveObjectDataRefusesShortCellDataAndKeepsTheOld()
        {
            DataBase project = Files.NewProject();
            ObjectDataInfo cell = NewObject(project, 2);
            Assert.ThrowsAny<Exception>(() => project.ObjectProvider.SaveObjectData(cell.ID, new byte[999]));
            Assert.Equal(Cell, project.ObjectProvider.GetObjectDataInfoByID(cell.ID).Data);
            ObjectDataInfo other = NewObject(project, 3);
            Assert.True(project.ObjectProvider.SaveObjectData(other.ID, new byte[] { 1 }));
            Assert.ThrowsAny<Exception>(() => project.ObjectProvider.SaveObjectData(999, new byte[] { 1 }));
        }

        [Fact]
        public void CellAttachments()
        {
            DataBase project = Files.NewProject();
            ObjectAttachProvider attach = project.ObjectAttachProvider;
            ObjectDataInfo doc = NewObject(project, 3);
            // An attachment is keyed by object ID and the next three integers; the fifth argument
            // comes back as TypeID.
            ObjectAttachDataInfo inserted = attach.Insert(doc.ID, 2, 3, 1, 7, new byte[] { 1, 2 });
            Assert.Equal(7, inserted.TypeID);
            attach.Insert(doc.ID, 4, 5, 1, 7, new byte[] { 3 });
            Assert.True(attach.Exists(doc.ID, 2, 3, 1));
            // Changing only the last key part from 1 to 2 finds nothing, so all four parts must
            // match.
            Assert.False(attach.Exists(doc.ID, 2, 3, 2));
            // SaveData replaces the Data of an existing attachment.
            Assert.True(attach.SaveData(doc.ID, 2, 3, 1, new byte[] { 9 }));
            Assert.Equal(new byte[] { 9 }, attach.GetAttach(doc.ID, 2, 3, 1).Data);
            Assert.Equal(2, attach.GetObjectAttachList().Rows.Count);
            attach.Delete(doc.ID, 4, 5, 1);
            Assert.Null(attach.GetAttach(doc.ID, 4, 5, 1));
            Assert.Single(attach.GetObjectAttachList().Rows);
        }

        [Fact]
        public void SaveDataOfAMissingAttachmentThrowsAndInsertsNothing()
        {
            DataBase project = Files.NewProject();
            // SaveData only updates: with no matching attachment it throws and adds no row.
            Assert.ThrowsAny<Exception>(() => project.ObjectAttachProvider.SaveData(1, 1, 1, 1, new byte[] { 1 }));
            Assert.Empty(project.ObjectAttachProvider.GetObjectAttachList().Rows);
        }

        [Fact]
        public void RawRecordsAndTheirSheets()
        {
            DataBase project = Files.NewProject();
            RawObjectProvider raw = project.RawObjectProvider;
            ObjectDataInfo owner = NewObject(project, 3);
            // Each sheet is numbered per owner, here 1. Its object is created by Insert and read
            // below through sheet1.ObjectID, and 4 is kept as TemplateID.
            RawObjectDataInfo sheet1 = raw.Insert(owner.ID, 1, 4, new byte[] { 1 }, new byte[] { 2 });
            Assert.Equal(new byte[] { 1 }, sheet1.Data);
            Assert.Equal(4, sheet1.TemplateID);
            ObjectDataInfo made = project.ObjectProvider.GetObjectDataInfoByID(sheet1.ObjectID);
            // The new object's category is looked up by name in the global category dictionary.
            // Here that ID is 1, and the object is flagged Is50300.
            Assert.Equal(System.DataBase.Instance.CategoryDictProvider.GetCategoryIDByName("原始记录"), made.CategoryID);
            Assert.Equal(1, made.CategoryID);
            Assert.True(made.Is50300);
            raw.Insert(owner.ID, 2, 4, new byte[] { 3 }, null);
            raw.Insert(owner.ID, 3, 4, new byte[] { 4 }, null);
            Assert.True(raw.Exists(owner.ID, 3));
            // SaveData and SaveInc take the sheet's object ID, while GetRawObject and Exists take
            // the owner ID and sheet number.
            Assert.True(raw.SaveData(sheet1.ObjectID, new byte[] { 8 }));
            Assert.True(raw.SaveInc(sheet1.ObjectID, new byte[] { 9 }));
            Assert.Equal(new byte[] { 9 }, raw.GetRawObject(owner.ID, 1).Inc);
            // An unknown object ID returns false here, whereas ObjectDataProvider.SaveObjectData
            // throws.
            Assert.False(raw.SaveData(999, new byte[] { 1 }));

            // Deleting a sheet removes its object and moves the later sheets up.
            int sheet2Object = raw.GetRawObject(owner.ID, 2).ObjectID;
            raw.Delete(owner.ID, 2);
            Assert.Null(project.ObjectProvider.GetObjectDataInfoByID(sheet2Object));
            Assert.False(raw.Exists(owner.ID, 3));
            // The former sheet 3, holding {4}, is now read back as sheet 2, and only two sheets
            // remain.
            Assert.Equal(new byte[] { 4 }, raw.GetRawObject(owner.ID, 2).Data);
            Assert.Equal(2, raw.GetRawObjectList().Rows.Count);
        }

        [Fact]
        public void ObjectPointers()
        {
            DataBase project = Files.NewProject();
            // In a fresh project, the first pointer is read back with the key 1.
            project.ObjectPtrProvider.Insert(3, "Excavation", 2);
            ObjectPtrDataInfo ptr = project.ObjectPtrProvider.GetObjectPtrInfo(1);
            Assert.Equal("Excavation", ptr.TemplateName);
            // Update replaces template ID, name and total. The name with an apostrophe round-trips
            // unchanged.
            project.ObjectPtrProvider.Update(ptr.ID, 4, "O'Pour", 5);
            ptr = project.ObjectPtrProvider.GetObjectPtrInfo(1);
            Assert.Equal(new[] { 4, 5 }, new[] { ptr.TemplateID, ptr.TotalNum });
            Assert.Equal("O'Pour", ptr.TemplateName);
            // No second pointer exists, so 2 gives null.
            Assert.Null(project.ObjectPtrProvider.GetObjectPtrInfo(2));
        }

        [Fact]
        public void ProjectInformation()
        {
            DataBase project = Files.NewProject();
            ProjectInfoDictProvider info = project.ProjectInfoDictProvider;
            // The lookup matches the built-in row's other token in lower case and returns the row
            // whose Token is XM2.
            Assert.Equal("XM2", info.GetProjectInfoByToken("xm-dwgcmc").Token);
            // The five-argument form takes name, new token, token, value and the user flag. The
            // four-argument row below is found by OLD and is not a user row.
            info.InsertProjectInfoDictData("监理:名称", "JL-X", "JLX", "公司", true);
            info.InsertProjectInfoDictData("内置", "NB-X", "NBX", "v", false);
            info.InsertProjectInfoDictData("无新代码", "OLD", "旧", false);
            Project.Dict.ProjectInfo user = info.GetProjectInfoByToken("jlx");
            Assert.True(user.IsUser);
            Assert.Equal("JL-X", user.NewToken);
            Assert.False(info.GetProjectInfoByToken("OLD").IsUser);
            // The cached lookup by token returns the new value straight after the update.
            info.UpdateProjectInfo(user.ID, "监理:名称", "新公司");
            Assert.Equal("新公司", info.GetProjectInfoByTokenCache("JLX").TheValue);
            // The list's table is emptied and given one row with only Name and Token set; the
            // table overload inserts it.
            DataTable rows = info.GetProjectInfoDictList();
            rows.Clear();
            DataRow added = rows.NewRow();
            added["Name"] = "表";
            added["Token"] = "TB";
            rows.Rows.Add(added);
            info.InsertProjectInfoDictData(rows);
            Assert.NotNull(info.GetProjectInfoByToken("TB"));

            // Delete removes only user rows.
            info.Delete(info.GetProjectInfoByToken("NBX").ID);
            // NBX was inserted with false, so it survives its Delete; JLX was a user row and is
            // removed.
            info.Delete(user.ID);
            Assert.NotNull(info.GetProjectInfoByToken("NBX"));
            Assert.Null(info.GetProjectInfoByToken("JLX"));

            // Export writes every row; Import into another project updates what it has and adds the rest as user rows.
            info.UpdateProjectInfo(info.GetProjectInfoByToken("XM2").ID, "项目信息:单位工程名称", "Unit A");
            // Exported lines read token, value, name, new token, as the U1 line shows; the XM2
            // line has its third field empty.
            string file = Path.Combine(Files.NewFolder(), "info.txt");
            info.InsertProjectInfoDictData("用户", "U-1", "U1", "x", true);
            info.Export(file);
            Assert.Contains("XM2,Unit A,,XM-DWGCMC", File.ReadAllLines(file));
            Assert.Contains("U1,x,用户,U-1", File.ReadAllLines(file));
            DataBase other = Files.NewProject();
            other.ProjectInfoDictProvider.Import(file);
            // Import sets the XM2 value, which the other project reports as ProjectName. U1,
            // absent there, arrives as a user row found by its new token U-1.
            Assert.Equal("Unit A", other.ProjectName);
            Project.Dict.ProjectInfo imported = other.ProjectInfoDictProvider.GetProjectInfoByToken("U-1");
            Assert.True(imported.IsUser);
            Assert.Equal("x", imported.TheValue);
            // A short line fails the import, which rolls back and says so.
            File.WriteAllLines(file, new[] { "U2,y,新,U-2", "U3,z" });
            // The second line has two fields, so reading a third throws IndexOutOfRangeException.
            // U-2 from the valid first line is not kept.
            Assert.Throws<IndexOutOfRangeException>(() => other.ProjectInfoDictProvider.Import(file));
            Assert.Null(other.ProjectInfoDictProvider.GetProjectInfoByToken("U-2"));
        }

        [Fact]
        public void CachedLookupByATokenTwoRowsShareReturnsNothing()
        {
            DataBase project = Files.NewProject();
            project.ProjectInfoDictProvider.InsertProjectInfoDictData("一", "N-1", "DUP", "1", true);
            project.ProjectInfoDictProvider.InsertProjectInfoDictData("二", "N-2", "DUP", "2", true);
            // After UpdateCache two rows share DUP. The cached lookup returns null for it, while
            // the direct query returns the first row inserted.
            project.ProjectInfoDictProvider.UpdateCache();
            Assert.Null(project.ProjectInfoDictProvider.GetProjectInfoByTokenCache("DUP"));
            Assert.Equal("1", project.ProjectInfoDictProvider.GetProjectInfoByToken("DUP").TheValue);
        }

        [Fact]
        public void LocalVariables()
        {
            DataBase project = Files.NewProject();
            LocalVarDictProvider vars = project.LocalVarDictProvider;
            // Arguments are name, variable and value; lookups by variable ignore case, as WIDTH
            // and width show.
            vars.InsertLocalVarDictData("宽度", "Width", "3");
            LocalVarDictInfo width = vars.GetLocalVarDictInfoByVar("WIDTH");
            Assert.Equal("3", width.TheValue);
            // UpdateProjectOptions sets the value of the variable with that ID, and the cached
            // lookup reflects it at once.
            vars.UpdateProjectOptions(width.ID, "4'5");
            Assert.Equal("4'5", vars.GetLocalVarDictInfoByVar("width").TheValue);
            Assert.Equal("4'5", vars.GetLocalVarDictInfoByVarCache("Width").TheValue);
            // A second Width row is not seen by the cache until UpdateCache. After that the
            // duplicated key gives null, as in the project-information cache, while the list holds
            // both rows.
            vars.InsertLocalVarDictData("宽度2", "Width", "6");
            Assert.Equal("4'5", vars.GetLocalVarDictInfoByVarCache("Width").TheValue);
            vars.UpdateCache();
            Assert.Null(vars.GetLocalVarDictInfoByVarCache("Width"));
            Assert.Equal(2, vars.GetLocalVarDictList().Rows.Count);
        }
    }
}
