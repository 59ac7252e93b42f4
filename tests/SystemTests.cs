/*
 * Checks the system database singleton against the System.mys file under Template beside the test
 * output. The tests read and write that one shared file, so rows they insert carry a fresh GUID in
 * their keys and survive from run to run. One test instead copies the program into a new folder
 * and runs it as a separate process, so that the process rebuilds an altered copy of the file and
 * leaves the shared one alone. The rest cover the dictionary lookups, the option texts and their
 * cache, the installed template list, and making a new project from the blank template.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using Informant.DataProvider.System.Dict;
using Xunit;

namespace Informant.DataProvider.Tests
{
    public class SystemTests
    {
        /// <summary>
        /// This is the file the singleton works on: the version test writes through Sys and then
        /// reads the result straight from this path.
        /// </summary>
        private static readonly string SystemFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "Template", "System.mys");

        private static System.DataBase Sys
        {
            get { return System.DataBase.Instance; }
        }

        [Fact]
        public void InstanceOpensTheSystemDatabaseBesideTheProgram()
        {
            Assert.Same(Sys, System.DataBase.Instance);
            // The first summary category's name is read, which shows the instance opened a filled
            // database.
            Assert.Equal("检验批汇总表", Sys.CategoryDictProvider.GetSummaryCategorys().Rows[0]["Name"]);
        }

        [Fact]
        public void FirstOpenRebuildsAnOldCategoryDict()
        {
            // A program laid out as it is installed: bin/ with the library, Template/System.mys beside it.
            string root = Files.NewFolder();
            // The bin folder holds copies of the program and its libraries from the test output,
            // and Template sits one level up, the same layout the shared file has relative to the
            // test output.
            string bin = Directory.CreateDirectory(Path.Combine(root, "bin")).FullName;
            foreach (string name in new[] { "Example.exe", "Informant.DataProvider.dll", "CNBUILDER.DA.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(bin, name));
            }
            string mys = Path.Combine(Directory.CreateDirectory(Path.Combine(root, "Template")).FullName, "System.mys");
            File.Copy(SystemFile, mys);
            // The category table is remade with only ID and Name, so IsSummary and any other
            // columns are gone before the program opens the file.
            Files.Execute(mys, "create table old as select ID,Name from categorydict; drop table categorydict; alter table old rename to CategoryDict;");

            // Both paths are quoted so that a temp path with spaces stays one argument. The
            // program runs under mono with the out folder as its argument.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "Example.exe") + "\" \"" + Path.Combine(root, "out") + "\"");
            // Redirecting standard output needs UseShellExecute off. Reading to the end before
            // WaitForExit keeps the child from blocking on a full pipe.
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process program = Process.Start(start))
            {
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                // The program's output is the failure message, so a non-zero exit shows what it
                // printed.
                Assert.True(program.ExitCode == 0, output);
            }
            // After the run the table has IsSummary again, with exactly one summary row at ID 3
            // and three rows in all.
            Assert.Equal(1L, Files.Scalar(mys, "select count(*) from categorydict where issummary=1"));
            Assert.Equal(3L, Files.Scalar(mys, "select id from categorydict where issummary=1 and name='检验批汇总表'"));
            Assert.Equal(3L, Files.Scalar(mys, "select count(*) from categorydict"));
        }

        [Fact]
        public void ReadsTheIdentityAndRecordsAVersion()
        {
            System.DBInfo info = Sys.DBInfoProvider.DBInfo;
            Assert.Equal("6f1c2e9a-3d4b-4a8e-9c21-5b7d0e4f8a13", info.DBID);
            Assert.Equal("系统数据库", info.Name);
            Assert.Equal(16, info.Logo.Width);
            Assert.True(info.ProjectTemplate.Length > 0);
            // The system file carries no key.
            Assert.Null(info.Key);

            // "5-3-0" is stored as six bytes, each number as two bytes with the low byte first: 5
            // gives 5,0, 3 gives 3,0 and 0 gives 0,0.
            Sys.DBInfoProvider.UpdateDBInfo("5-3-0");
            Assert.Equal(new byte[] { 5, 0, 3, 0, 0, 0 }, (byte[])Files.Scalar(SystemFile, "select code from dbinfo"));
            // A value that is not three numbers writes nothing.
            Sys.DBInfoProvider.UpdateDBInfo("6-x-1");
            // "6-1" has only two numbers, so the stored code stays the one written for "5-3-0".
            Sys.DBInfoProvider.UpdateDBInfo("6-1");
            Assert.Equal(new byte[] { 5, 0, 3, 0, 0, 0 }, (byte[])Files.Scalar(SystemFile, "select code from dbinfo"));
        }

        [Fact]
        public void NewProjectIsACopyOfTheBlankProject()
        {
            string folder = Files.NewFolder();
            Project.DataBase project = Sys.NewProject("new.prj", folder);
            string file = Path.Combine(folder, "new.prj");
            Assert.Equal(file, project.ProjectFile);
            // The new project file is a byte-for-byte copy of the ProjectTemplate blob held in the
            // system file's dbinfo.
            Assert.Equal(Sys.DBInfoProvider.DBInfo.ProjectTemplate, File.ReadAllBytes(file));
            Assert.Equal("", project.ProjectName);
            Assert.Equal("工程目录", project.TreeProvider.GetTreeList(1).Rows[0]["Name"]);
        }

        [Fact]
        public void ClassificationDictionaries()
        {
            Cat1DictProvider cat1 = Sys.Cat1DictProvider;
            // An unknown token gives 0 and an unknown ID gives an empty string, not an exception.
            Assert.Equal(1, cat1.GetIDByToken("01"));
            Assert.Equal(0, cat1.GetIDByToken("99"));
            Assert.Equal("建筑工程", cat1.GetNameByToken("01"));
            Assert.Equal("安装工程", cat1.GetNameByID(2));
            Assert.Equal("02", cat1.GetTokenByID(2));
            Assert.Equal("", cat1.GetTokenByID(9));
            Assert.Equal("1", cat1.GetNOByID(1));
            // Row 2 gives null for its number, unlike GetTokenByID, which gives an empty string
            // for an ID it does not know.
            Assert.Null(cat1.GetNOByID(2));
            Assert.Equal(2, cat1.GetAllCat1().Rows.Count);
            // The token argument works as a LIKE pattern: "0%" matches both "01" and "02".
            Assert.Equal(2, cat1.GetCat1ItemsByToken("0%").Rows.Count);

            Cat2DictProvider cat2 = Sys.Cat2DictProvider;
            // Cat2 tokens extend their Cat1 token, so "0102" sits under "01". Two rows share that
            // prefix.
            Assert.Equal(2, cat2.GetCat2ByCat1Token("01").Rows.Count);
            Assert.Equal(2, cat2.GetIDByToken("0102"));
            Assert.Equal("主体结构", cat2.GetNameByToken("0102"));
            Assert.Equal("给水排水", cat2.GetNameByID(3));
            Assert.Equal("0201", cat2.GetTokenByID(3));
            Assert.Equal("2", cat2.GetNOByID(2));
            Assert.Equal(1, cat2.GetCat2ItemsByToken("0101").Rows.Count);

            Cat3DictProvider cat3 = Sys.Cat3DictProvider;
            Assert.Equal(2, cat3.GetIDByToken("010201"));
            Assert.Equal("混凝土", cat3.GetNameByToken("010201"));
            Assert.Equal("土方开挖", cat3.GetNameByID(1));
            Assert.Equal("010101", cat3.GetTokenByID(1));
            Assert.Equal("2", cat3.GetNOByID(2));
            // "01%" picks up both "010101" and "010201".
            Assert.Equal(2, cat3.GetCat3ItemsByToken("01%").Rows.Count);

            Cat4DictProvider cat4 = Sys.Cat4DictProvider;
            Assert.Equal(2, cat4.GetIDByToken("B"));
            Assert.Equal("不合格", cat4.GetNameByToken("B"));
            Assert.Equal("合格", cat4.GetNameByID(1));
            Assert.Equal("A", cat4.GetTokenByID(1));
            Assert.Equal("1", cat4.GetNOByID(1));
            Assert.Null(cat4.GetNOByID(2));
            Assert.Equal(1, cat4.GetCat4ItemsByToken("A").Rows.Count);

            Assert.Equal(1, Sys.CategoryDictProvider.GetSummaryCategorys().Rows.Count);
            Assert.Equal(1, Sys.CategoryDictProvider.GetCategoryIDByName("原始记录"));
            Assert.Equal(0, Sys.CategoryDictProvider.GetCategoryIDByName("无此类别"));
        }

        [Fact]
        public void FileTypesNodeTypesAndTreeIcons()
        {
            FileTypeDictInfo cell = Sys.FileTypeDictProvider.GetFileType(1);
            Assert.Equal("cll", cell.Extension);
            Assert.True(cell.Handler);
            // An unknown file type ID gives null, while the ID-by-extension lookups give 0.
            Assert.Null(Sys.FileTypeDictProvider.GetFileType(99));
            Assert.Equal(3, Sys.FileTypeDictProvider.GetFileTypeIDByExtension("DOC"));
            Assert.Equal(0, Sys.FileTypeDictProvider.GetFileTypeIDByExtension("xyz"));

            Assert.Equal(1, Sys.TreeNodeTypeDictProvider.GetTreeNodeTypeIDByName("文件夹"));
            Assert.Equal(0, Sys.TreeNodeTypeDictProvider.GetTreeNodeTypeIDByName("无"));

            Assert.Equal(11, Sys.TreeNodeImageDictProvider.GetImages().Count);
            Assert.Equal(1, Sys.TreeNodeImageDictProvider.GetTreeNodeImageIDByName("文件夹关闭"));
            // Upper-case extensions are matched here, as "DOC" is for file types above.
            Assert.Equal(2, Sys.TreeNodeImageDictProvider.GetImageIDByExtension("MYC"));
            Assert.Equal(5, Sys.TreeNodeImageDictProvider.GetImageIDByExtension("jpeg"));
            // An unknown extension falls back to image ID 11, not to 0 as the file type lookup
            // does.
            Assert.Equal(11, Sys.TreeNodeImageDictProvider.GetImageIDByExtension("xyz"));
        }

        [Fact]
        public void OptionTexts()
        {
            OptionTextDictProvider options = Sys.OptionTextDictProvider;
            Assert.Equal("晴;阴;雨", options.GetOptionTextDictInfoByVar("weather").Text);
            Assert.Null(options.GetOptionTextDictInfoByVar("nothing"));

            // A fresh Var per run, because the inserted rows stay in the shared system file.
            string var = "V" + Guid.NewGuid().ToString("N");
            // The apostrophe in "a'b" checks that the text comes back exactly as it went in.
            options.InsertOptionTextDictData("用户", var, "a'b", true);
            OptionTextDictInfo user = options.GetOptionTextDictInfoByVar(var);
            Assert.True(user.IsUser);
            Assert.Equal("a'b", user.Text);
            options.UpdateOptionTextDict(user.ID, "用户2", "c");
            // The cache is refreshed after the update, so the cached read below sees the new text
            // "c".
            options.UpdateCache();
            Assert.Equal("c", options.GetOptionTextDictInfoByVarCache(var).Text);
            // GetOptionTextList returns a DataTable, and Select filters its rows in memory by the
            // new ID.
            Assert.Equal("用户2", options.GetOptionTextList().Select("ID=" + user.ID)[0]["Name"]);

            // Delete removes only user rows.
            string builtIn = "B" + Guid.NewGuid().ToString("N");
            options.InsertOptionTextDictData("内置", builtIn, "x", false);
            OptionTextDictInfo kept = options.GetOptionTextDictInfoByVar(builtIn);
            Assert.False(kept.IsUser);
            options.Delete(kept.ID);
            options.Delete(user.ID);
            Assert.NotNull(options.GetOptionTextDictInfoByVar(builtIn));
            Assert.Null(options.GetOptionTextDictInfoByVar(var));
        }

        [Fact]
        public void CachedLookupByAVarTwoRowsShareReturnsNothing()
        {
            OptionTextDictProvider options = Sys.OptionTextDictProvider;
            string var = "D" + Guid.NewGuid().ToString("N");
            options.InsertOptionTextDictData("一", var, "1", true);
            options.InsertOptionTextDictData("二", var, "2", true);
            options.UpdateCache();
            // When two rows share a Var, the cached lookup gives null, while the direct lookup
            // returns the row inserted first.
            Assert.Null(options.GetOptionTextDictInfoByVarCache(var));
            Assert.Equal("1", options.GetOptionTextDictInfoByVar(var).Text);
        }

        [Fact]
        public void InstalledTemplateLibraries()
        {
            TemplateDictProvider templates = Sys.TemplateDictProvider;
            // A new unique ID per run, because installed rows stay in the shared file.
            string id = Guid.NewGuid().ToString();
            DateTime released = new DateTime(2010, 9, 1, 8, 30, 0);
            TemplateDictInfo installed = templates.InstallTemplate(id, "库", released, "/lib/a.tpl");
            Assert.Equal(released, installed.ReleaseDate);
            Assert.Equal("/lib/a.tpl", installed.TemplateFile);

            // Installed twice, the library keeps one row with the newer values.
            templates.InstallTemplate(id, "库'2", released.AddDays(1), "/lib/b.tpl");
            // The filter keeps only this run's ID, so rows left by other runs do not affect the
            // count.
            List<TemplateDictInfo> list = templates.GetTemplateList().FindAll(t => t.TemplateUniqueID == id);
            Assert.Single(list);
            Assert.Equal("库'2", list[0].Name);
            Assert.Equal(released.AddDays(1), templates.GetTemplateDictInfo(id).ReleaseDate);

            // RemoveTemplate reports true when it removed the row, and after that the lookup by ID
            // gives null.
            Assert.True(templates.RemoveTemplate(id));
            Assert.Null(templates.GetTemplateDictInfo(id));
        }

        [Fact]
        public void ReferenceLists()
        {
            Assert.Equal("GB 50300", Sys.RefStandardDictProvider.GetRefStandardList().Rows[0]["Name"]);
            // The project info type list holds two rows.
            Assert.Equal(2, Sys.ProjectInfoTypeDictProvider.GetProjectInfoTypeDictList().Rows.Count);
        }
    }
}
