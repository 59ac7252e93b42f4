using System;
using System.Data;

namespace Informant.DataProvider.Project
{
	/// <summary>
	/// The single project record; LastModifyDate is moved forward whenever a document is inserted
	/// or its content saved.
	/// </summary>
	public class ProjectInfo
	{
		private int m_ID;
		public int ID
		{
			get{ return m_ID; }
			set{ m_ID = value; }
		}

		private string m_Name;
		public string Name
		{
			get{ return m_Name; }
			set{ m_Name = value; }
		}

		private string m_DBID;
		public string DBID
		{
			get{ return m_DBID; }
			set{ m_DBID = value; }
		}

		private DateTime m_CreateDate;
		public DateTime CreateDate
		{
			get{ return m_CreateDate; }
			set{ m_CreateDate = value; }
		}

		private DateTime m_LastModifyDate;
		/// <summary>
		/// 最后修改日期
		/// </summary>
		public DateTime LastModifyDate
		{
			get{ return m_LastModifyDate; }
			set{ m_LastModifyDate = value; }
		}

		/// <summary>
		/// Expects ID, Name, DBID, CreateDate and LastModifyDate columns; a null date makes
		/// Convert.ToDateTime throw, while a null name becomes an empty string.
		/// </summary>
		public static ProjectInfo FromDataRow(DataRow row)
		{
			ProjectInfo info = new ProjectInfo();
			info.ID = Convert.ToInt32(row["ID"]);
			info.Name = row["Name"].ToString();
			info.DBID = row["DBID"].ToString();
			info.CreateDate = Convert.ToDateTime(row["CreateDate"]);
			info.LastModifyDate = Convert.ToDateTime(row["LastModifyDate"]);
			return info;
		}		
	}
}
