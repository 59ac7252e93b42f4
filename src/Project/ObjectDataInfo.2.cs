using System;

namespace Informant.DataProvider.Project
{
	/// <summary>
	/// One row of the object table; property names match the column names Parser reads.
	/// </summary>
	public class ObjectDataInfo
	{
		private int m_ID;
		public int ID
		{
			get { return m_ID; }
			set { m_ID = value; }
		}

		private string m_Name;
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		private string m_Serial;
		public string Serial
		{
			get { return m_Serial; }
			set { m_Serial = value; }
		}

		private int m_ObjectTypeID;
		public int ObjectTypeID
		{
			get { return m_ObjectTypeID; }
			set { m_ObjectTypeID = value; }
		}

		private int m_FileTypeID;
		public int FileTypeID
		{
			get { return m_FileTypeID; }
			set { m_FileTypeID = value; }
		}

		private int m_SeqNO;
		public int SeqNO
		{
			get { return m_SeqNO; }
			set { m_SeqNO = value; }
		}

		private int m_CategoryID;
		public int CategoryID
		{
			get { return m_CategoryID; }
			set { m_CategoryID = value; }
		}

		private int m_Cat1ID;
		public int Cat1ID
		{
			get { return m_Cat1ID; }
			set { m_Cat1ID = value; }
		}

		private int m_Cat2ID;
		public int Cat2ID
		{
			get { return m_Cat2ID; }
			set { m_Cat2ID = value; }
		}

		private int m_Cat3ID;
		public int Cat3ID
		{
			get { return m_Cat3ID; }
			set { m_Cat3ID = value; }
		}

		private int m_ObjectStatusID;
		public int ObjectStatusID
		{
			get { return m_ObjectStatusID; }
			set { m_ObjectStatusID = value; }
		}

		/// <summary>
		/// Document content; null is written as-is by InsertObject.
		/// </summary>
		private byte[] m_Data;
		public byte[] Data
		{
			get { return m_Data; }
			set { m_Data = value; }
		}

		/// <summary>
		/// Second content column, saved apart from Data by SaveIncData.
		/// </summary>
		private byte[] m_Inc;
		public byte[] Inc
		{
			get { return m_Inc; }
			set { m_Inc = value; }
		}

		private DateTime m_LastModifyDate;
		public DateTime LastModifyDate
		{
			get { return m_LastModifyDate; }
			set { m_LastModifyDate = value; }
		}

		private DateTime m_CreateDate;
		public DateTime CreateDate
		{
			get { return m_CreateDate; }
			set { m_CreateDate = value; }
		}

		private int m_UserID;
		public int UserID
		{
			get { return m_UserID; }
			set { m_UserID = value; }
		}

		/// <summary>
		/// Set by the caller at insert; the summary-cell queries select only rows where it is 1.
		/// </summary>
		private bool m_IsPartSummary;
		public bool IsPartSummary
		{
			get { return m_IsPartSummary; }
			set { m_IsPartSummary = value; }
		}
		
	}
}
