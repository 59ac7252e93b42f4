using System;
using System.Data;
using CNBUILDER.DA;

namespace Informant.DataProvider.Project
{
	/// <summary>
	/// Holds the single project record; DBHelper must be set before use.
	/// </summary>
	public class ProjectProvider
	{
		internal ProjectProvider()
		{
			
		}

		/// <summary>
		/// Loaded once and cached, so a later rename or save is not seen through this property.
		/// </summary>
		private ProjectInfo m_ProjectInfo;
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

		//新建项目
		public void NewProject(string projectName)
		{
			string sql = null;
			//查找项目表是否存在ID记录
			int id = this.GetProjectID();
			if (id > 0)
			{
				sql = string.Format("update project set name='{0}' where id={1}", Parser.PrepareParamater(projectName), id);				
			}
			else
			{
				sql = string.Format("insert into project(name,dbid,createdate,lastmodifydate) values('{0}','{1}','{2}','{3}')",
					Parser.PrepareParamater(projectName),
					System.DataBase.Instance.DBInfoProvider.DBInfo.DBID,
					DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			}
			this.DBHelper.ExecuteSql(sql);
		}

		public void UpdateProjectName(string projectName)
		{
			//查找项目表是否存在ID记录
			int id = this.GetProjectID();
			if (id > 0)
			{
				string sql = string.Format("update project set name='{0}' where id={1}", Parser.PrepareParamater(projectName), id);
				this.DBHelper.ExecuteSql(sql);
			}
		}

		/// <summary>
		/// With no project row the scalar is null and Convert.ToInt32 gives 0, which callers read
		/// as "no project".
		/// </summary>
		private int GetProjectID()
		{
			string sql = "select id from project";
			object value = null;
			value = this.DBHelper.ExecuteScalar(sql);
			return Convert.ToInt32(value);
		}

		private ProjectInfo GetProjectInfo()
		{
			// Throws when the project table is empty, as Rows[0] does not exist.
			DataTable dt = this.DBHelper.DataTable("select * from project");
			return ProjectInfo.FromDataRow(dt.Rows[0]);
		}

		private DBHelper m_DB;
		internal DBHelper DBHelper
		{
			get { return m_DB; }
			set { m_DB = value; }
		}


	}
}
