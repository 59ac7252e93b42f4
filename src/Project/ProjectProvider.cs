/*
 * Manages the project table, which the code treats as holding one row. NewProject renames that
 * row, or inserts it when absent. UpdateProjectName only renames an existing row. The ProjectInfo
 * property reads the row once and caches it, and DBHelper must be assigned before any call.
 */
using System;
using System.Data;
using CNBUILDER.DA;
using Informant.DataProvider.System;

namespace Informant.DataProvider.Project
{
    public class ProjectProvider
    {
        #region 字段
        private ProjectInfo m_ProjectInfo;
        private DBHelper m_DB;
        #endregion

        internal ProjectProvider()
        {
        }

        #region 属性
        /// <summary>
        /// Loaded on first access and then reused. NewProject and UpdateProjectName do not reset
        /// it, so a later rename is not reflected here.
        /// </summary>
        public ProjectInfo ProjectInfo
        {
            get
            {
                if (m_ProjectInfo == null)
                {
                    m_ProjectInfo = GetProjectInfo();
                }
                return m_ProjectInfo;
            }
        }
        #endregion


        public void NewProject(string projectName)
        {
            string strSQL = null;

            int pID = GetProjectID();
            if (pID > 0)
            {
                // The name goes through Parser.PrepareParamater before it is placed inside the
                // quoted literal.
                strSQL = string.Format("update project set name='{0}' where id={1}", Parser.PrepareParamater(projectName), pID);
            }
            else
            {
                // A new row takes its DBID from DBInfo and the current time as both its create and
                // modify date.
                strSQL = string.Format("insert into project(name,dbid,createdate,lastmodifydate) values('{0}','{1}','{2}','{3}')", Parser.PrepareParamater(projectName), System.DataBase.Instance.DBInfoProvider.DBInfo.DBID, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            DBHelper.ExecuteSql(strSQL);
        }

        public void UpdateProjectName(string projectName)
        {
            // Does nothing when no project row exists.
            int pID = GetProjectID();
            if (pID > 0)
            {
                string strSQL = string.Format("update project set name='{0}' where id={1}", Parser.PrepareParamater(projectName), pID);
                DBHelper.ExecuteSql(strSQL);
            }
        }

        #region 私有方法
        private int GetProjectID()
        {
            string strSQL = "select id from project";
            object obj = DBHelper.ExecuteScalar(strSQL);
            // With no project row the scalar is null, and Convert.ToInt32 turns null into 0, which
            // both callers treat as absent.
            return Convert.ToInt32(obj);
        }

        private ProjectInfo GetProjectInfo()
        {
            DataTable table = DBHelper.DataTable("select * from project");

            // Reads only the first row; with an empty project table this index throws.
            return ProjectInfo.FromDataRow(table.Rows[0]);
        }
        #endregion






        internal DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }
    }
}
