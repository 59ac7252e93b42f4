/*
 * Reads the single dbinfo row through the global DataBase.DBHelper and writes a version code back
 * into it. DBInfo is loaded on first access and kept. UpdateDBInfo does not refresh that kept
 * copy, so a read after an update still shows the earlier Code.
 */
using System;
using System.Text;
using System.Data;

namespace Informant.DataProvider.System
{
    public class DBInfoProvider
    {
        DBInfo m_DBInfo = null;
        internal DBInfoProvider()
        {
        }
        public DBInfo DBInfo
        {
            get
            {
                if (m_DBInfo == null)
                {
                    m_DBInfo = GetDBInfo();
                }
                return m_DBInfo;
            }
        }
        private DBInfo GetDBInfo()
        {
            DataTable dt = DataBase.DBHelper.DataTable("select * from dbinfo");
            // Only the first row is used, and an empty dbinfo table makes Rows[0] throw.
            return DBInfo.FromDataRow(dt.Rows[0]);
        }
        public void UpdateDBInfo(string value)
        {
            string sql = "select * from dbinfo";
            DataTable dt = DataBase.DBHelper.DataTable(sql);
            // A bad value such as 5-3 or 5-x-0 throws inside the try, and that exception is
            // swallowed. Nothing is written and no error reaches the caller.
            try
            {
                // Expects at least three dash-separated numbers, each from 0 to 65535, and ignores
                // any parts after the third. Each number becomes two bytes in BitConverter order.
                // For example, 5-3-0 on a little-endian machine gives the bytes 5,0,3,0,0,0.
                string[] lstVal = value.Split(new char[] { '-' });
                byte[] bValue = new byte[6];
                for (int i = 0; i < 3; i++)
                {
                    ushort us = ushort.Parse(lstVal[i]);
                    byte[] usValue = BitConverter.GetBytes(us);
                    bValue[i * 2] = usValue[0];
                    bValue[i * 2 + 1] = usValue[1];
                }
                dt.Rows[0]["Code"] = bValue;
                DataBase.DBHelper.Update(dt, sql);
            }
            catch { }
        }
    }
}
