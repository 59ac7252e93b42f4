/*
 * Carries one object-table row between ObjectDataProvider and its callers. Parser fills it from a
 * row on reads, and the InsertObject overloads copy its fields into a new row on writes. Each
 * property simply reads and writes its backing field.
 */
using System;

namespace Informant.DataProvider.Project
{
    public class ObjectDataInfo
    {
        #region 字段
        private int m_ID;
        private string m_Name;
        private string m_Serial;
        private int m_ObjectTypeID;

        private int m_FileTypeID;
        /// <summary>
        /// Not written by any InsertObject overload.
        /// </summary>
        private int m_SeqNO;

        private int m_CategoryID;
        private int m_Cat1ID;
        private int m_Cat2ID;
        private int m_Cat3ID;
        private int m_Cat4ID;
        /// <summary>
        /// Copied into the Cat3Token column by the ObjectDataInfo inserts; the template insert
        /// takes this value as a separate argument instead.
        /// </summary>
        private string m_Cat3Token;
        /// <summary>
        /// Becomes the row's S_Flag only in the overloads that have no s_flag argument.
        /// </summary>
        private int m_S_Flag;

        /// <summary>
        /// Copied as-is on insert, whereas the template insert always writes 2.
        /// </summary>
        private int m_ObjectStatusID;

        /// <summary>
        /// Document content. SaveObjectData replaces it later and rejects content under 1000 bytes
        /// when FileTypeID is 1 or 2.
        /// </summary>
        private byte[] m_Data;
        /// <summary>
        /// Replaced by SaveIncData, which leaves both modify dates untouched.
        /// </summary>
        private byte[] m_Inc;

        /// <summary>
        /// Not used on insert, where both this and CreateDate are set to the current time.
        /// </summary>
        private DateTime m_LastModifyDate;
        private DateTime m_CreateDate;
        private int m_UserID;

        private bool m_IsPartSummary;

        private bool m_Is50300;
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
        public string Serial
        {
            get { return m_Serial; }
            set { m_Serial = value; }
        }
        public int ObjectTypeID
        {
            get { return m_ObjectTypeID; }
            set { m_ObjectTypeID = value; }
        }
        public int FileTypeID
        {
            get { return m_FileTypeID; }
            set { m_FileTypeID = value; }
        }

        public int SeqNO
        {
            get { return m_SeqNO; }
            set { m_SeqNO = value; }
        }

        public int CategoryID
        {
            get { return m_CategoryID; }
            set { m_CategoryID = value; }
        }
        public int Cat1ID
        {
            get { return m_Cat1ID; }
            set { m_Cat1ID = value; }
        }
        public int Cat2ID
        {
            get { return m_Cat2ID; }
            set { m_Cat2ID = value; }
        }
        public int Cat3ID
        {
            get { return m_Cat3ID; }
            set { m_Cat3ID = value; }
        }
        public int Cat4ID
        {
            get { return m_Cat4ID; }
            set { m_Cat4ID = value; }
        }

        public string Cat3Token
        {
            get { return m_Cat3Token; }
            set { m_Cat3Token = value; }
        }
        public int S_Flag
        {
            get { return m_S_Flag; }
            set { m_S_Flag = value; }
        }
        public int ObjectStatusID
        {
            get { return m_ObjectStatusID; }
            set { m_ObjectStatusID = value; }
        }
        public byte[] Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }
        public byte[] Inc
        {
            get { return m_Inc; }
            set { m_Inc = value; }
        }
        public DateTime LastModifyDate
        {
            get { return m_LastModifyDate; }
            set { m_LastModifyDate = value; }
        }

        public DateTime CreateDate
        {
            get { return m_CreateDate; }
            set { m_CreateDate = value; }
        }

        public int UserID
        {
            get { return m_UserID; }
            set { m_UserID = value; }
        }

        public bool IsPartSummary
        {
            get { return m_IsPartSummary; }
            set { m_IsPartSummary = value; }
        }

        public bool Is50300
        {
            get { return m_Is50300; }
            set { m_Is50300 = value; }
        }
        #endregion
    }
}
