// Makes a project from the system database's blank project, fills a little of its tree and prints it.
// Usage: mono example/bin/Debug/net48/Example.exe <folder>
using System;
using System.Data;
using System.IO;
using Informant.DataProvider.Project;
using Informant.DataProvider.Tree;

namespace Informant.DataProvider.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Without an argument the project goes in the current directory; CreateDirectory does
            // nothing if the folder already exists.
            string folder = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
            Directory.CreateDirectory(folder);
            // System here resolves to Informant.DataProvider.System, because name lookup searches
            // the enclosing namespaces before the global System namespace.
            System.DataBase system = System.DataBase.Instance;
            Console.WriteLine("System database: " + system.DBInfoProvider.DBInfo.Name);

            DataBase project = system.NewProject("Example.prj", folder);
            project.ProjectProvider.NewProject("Example project");
            var unitName = project.ProjectInfoDictProvider.GetProjectInfoByToken("XM2");
            // The entry found by token has its ID and Name passed back as read, so only the third
            // argument is new.
            project.ProjectInfoDictProvider.UpdateProjectInfo(unitName.ID, unitName.Name, "Example project");
            Console.WriteLine("Project " + project.ProjectProvider.ProjectInfo.Name + " in " + project.ProjectFile);

            // The folder goes into tree 1, the same tree that is listed and printed below.
            TreeNodeInfo folderNode = project.TreeNodeProvider.CreateNewRootFolder(1, "Records");
            ObjectDataInfo document = new ObjectDataInfo();
            document.Name = "Site diary";
            document.FileTypeID = 3;
            document.Data = new byte[] { 1, 2, 3 };
            int imageID = system.TreeNodeImageDictProvider.GetImageIDByExtension("doc");
            project.InsertUserDocument(folderNode, document, imageID, 1, false);

            Console.WriteLine("Tree of " + project.ProjectName + ":");
            // Printing starts with the nodes whose ParentID is 0.
            Print(project.TreeNodeProvider.GetTreeNodeList(1, false), 0, "  ");
            return 0;
        }

        /// <summary>
        /// Prints the rows under parentID in SeqNO order, each followed by its own subtree one
        /// level deeper. For example, a folder under parent 0 prints with two spaces, and its
        /// document with four.
        /// </summary>
        private static void Print(DataTable nodes, long parentID, string indent)
        {
            foreach (DataRow row in nodes.Select("ParentID=" + parentID, "SeqNO"))
            {
                Console.WriteLine(indent + row["NodeName"]);
                // Convert.ToInt64 accepts whatever integer type the provider filled the ID column
                // with.
                Print(nodes, Convert.ToInt64(row["ID"]), indent + "  ");
            }
        }
    }
}
