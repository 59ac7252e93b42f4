/*
 * Holds one project row's values. FromDataRow builds an instance by copying ID, Name, DBID and
 * both dates from a row of the project table.
 */
using System;
using System.Data;

namespace Informant.DataProvider.Project
{
    public class ProjectInfo
    {
        #region 字段
        private int m_ID;
        private string m_Name;
        private string m_DBID;
        private DateTime m_CreateDate;
        private DateTime m_LastModifyDate;
        #endregion
        #region 静态方法
        public static ProjectInfo FromDataRow(DataRow row)
        {
            ProjectInfo pi = new ProjectInfo();
            // A null ID or date column makes Convert throw, so those columns must be filled. Name
            // and DBID are converted with ToString and do not throw.
            pi.ID = Convert.ToInt32(row["ID"]);
            pi.Name = row["Name"].ToString();
            pi.DBID = row["DBID"].ToString();
            pi.CreateDate = Convert.ToDateTime(row["CreateDate"]);
            pi.LastModifyDate = Convert.ToDateTime(row["LastModifyDate"]);
            return pi;
        }

        #endregion

        #region 属性
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        public string DBID
        {
            get { return m_DBID; }
            set { m_DBID = value; }
        }
        public DateTime CreateDate
        {
            get { return m_CreateDate; }
            set { m_CreateDate = value; }
        }

        public DateTime LastModifyDate
        {
            get { return m_LastModifyDate; }
            set { m_LastModifyDate = value; }
        }
        #endregion
    }
}
