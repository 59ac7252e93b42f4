/*
 * Manages the projectinfodict table, where each entry has a token, a newtoken, a name, a value and
 * a user flag. A token is resolved by matching the token column first and the newtoken column
 * second. This happens either through queries that join the shared DataBase.TRANSACTION when one
 * is open, or through a DataTable cache loaded lazily. Entries can be inserted one at a time or in
 * bulk, updated, deleted when user-made, written to a comma-separated file, and read back from one
 * inside a single transaction that opens and closes the connection itself. None of the write
 * methods refreshes the cache.
 */
using System;
using CNBUILDER.DA;
using System.Data;
using System.IO;

namespace Informant.DataProvider.Project.Dict
{
    /// <summary>
    /// 工程信息词典类
    /// </summary>
    public partial class ProjectInfoDictProvider
    {
        /// <summary>
        /// 数据库操作者
        /// </summary>
        private DBHelper m_DB;
        /// <summary>
        /// 数据库操作者
        /// </summary>
        internal DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }

        /// <summary>
        /// 根据Token获取工程信息
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public ProjectInfo GetProjectInfoByToken(string token)
        {
            // Both sides are uppercased, so the token match ignores case.
            string sql = string.Format("select * from projectinfodict where upper(token)='{0}'", Parser.PrepareParamater(token).ToUpper());
            global::System.Data.DataTable dt = null;
            // While a shared transaction is open, the read runs inside it so it sees rows written
            // earlier in that transaction; otherwise it runs on its own.
            if (DataBase.TRANSACTION == null)
            {
                dt = DBHelper.DataTable(sql);
            }
            else
            {
                dt = DBHelper.DataTable(sql, DataBase.TRANSACTION);
            }
            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<ProjectInfo>(dt.Rows[0]);
            }

            // The newtoken column is searched only when no token row matched. For example, a
            // lookup of "abc" where no row has that token but one row has newtoken "ABC" returns
            // that row.
            string sql2 = string.Format("select * from projectinfodict where upper(newtoken)='{0}'", Parser.PrepareParamater(token).ToUpper());
            global::System.Data.DataTable dt2 = null;
            if (DataBase.TRANSACTION == null)
            {
                dt2 = DBHelper.DataTable(sql2);
            }
            else
            {
                dt2 = DBHelper.DataTable(sql2, DataBase.TRANSACTION);
            }
            if (dt2.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<ProjectInfo>(dt2.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// 获取工程信息词典表
        /// </summary>
        /// <returns></returns>
        public DataTable GetProjectInfoDictList()
        {
            // Follows the same rule as the token lookup, so Export and the cache also read inside
            // the shared transaction when one is open.
            if (DataBase.TRANSACTION == null)
            {
                return DBHelper.DataTable("select * from projectinfodict");
            }
            else
            {
                return DBHelper.DataTable("select * from projectinfodict",DataBase.TRANSACTION);
            }
        }

        /// <summary>
        /// 插入工程信息词典数据
        /// </summary>
        /// <param name="dtProjectInfoDict"></param>
        public void InsertProjectInfoDictData(DataTable dtProjectInfoDict)
        {
            // The 1=0 condition returns no rows but gives a table with the projectinfodict schema.
            // The incoming rows are merged into it and handed to DBHelper.Update with the same
            // select text. This path does not use DataBase.TRANSACTION.
            string sql = "select * from projectinfodict where (1=0)";
            DataTable dtProjectInfoDictAdd = DBHelper.DataTable(sql);

            dtProjectInfoDictAdd.Merge(dtProjectInfoDict);
            DBHelper.Update(dtProjectInfoDictAdd, sql);
        }

        /// <summary>
        /// With isuser true, the row is written with isuser=1. With false, isuser is left out of
        /// the insert, so the column takes whatever value the table supplies.
        /// </summary>
        public void InsertProjectInfoDictData(string name, string newToken, string token, string value, bool isuser)
        {
            string sql = null;
            name = Parser.PrepareParamater(name);
            newToken = Parser.PrepareParamater(newToken);
            token = Parser.PrepareParamater(token);
            value = Parser.PrepareParamater(value);
            if (isuser)
            {
                sql = "insert into projectinfodict(name,newtoken,token,thevalue,isuser) values('{0}','{1}','{2}','{3}',1)";
                sql = string.Format(sql, name, newToken, token, value);
            }
            else
            {
                sql = "insert into projectinfodict(name,newtoken,token,thevalue) values('{0}','{1}','{2}','{3}')";
                sql = string.Format(sql, name, newToken, token, value);
            }
            DBHelper.ExecuteSql(sql);
        }

        /// <summary>
        /// 更新工程信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void UpdateProjectInfo(int id, string name, string value)
        {
            name = Parser.PrepareParamater(name);
            value = Parser.PrepareParamater(value);
            // Overwrites both name and thevalue, while token and newtoken stay as they are.
            string sql = string.Format("update projectinfodict set name='{0}',thevalue='{1}' where id={2}", name, value, id);
            DBHelper.ExecuteSql(sql);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        public void Delete(int id)
        {
            // Only rows with isuser=1 are removed. Calling it with the id of any other row changes
            // nothing and raises no error.
            string sql = string.Format("delete from projectinfodict where id={0} and isuser=1", id);
            DBHelper.ExecuteSql(sql);

        }

        #region 导入导出

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="exportFile"></param>
        public void Export(string exportFile)
        {
            // StreamWriter with a path creates the file or overwrites an existing one, and the
            // finally block closes it even when a row fails.
            StreamWriter sw = new StreamWriter(exportFile);
            try
            {
                DataTable dtProjectInfoDict = GetProjectInfoDictList();
                //TOKEN,VALUE,NAME,NEWTOKEN;

                foreach (DataRow dr in dtProjectInfoDict.Rows)
                {
                    bool isuser = false;
                    // A null IsUser counts as not user-made.
                    if (dr["IsUser"] != DBNull.Value)
                    {
                        // bool.Parse accepts only the text True or False. Any other text throws,
                        // which ends the export partway through with the rows written so far left
                        // in the file.
                        isuser = bool.Parse(dr["IsUser"].ToString());
                    }

                    if (isuser)
                    {
                        sw.WriteLine("{0},{1},{2},{3}", dr["Token"], dr["TheValue"], dr["Name"], dr["NewToken"]);
                    }
                    else
                    {
                        // Rows that are not user-made are written with an empty name field, e.g.
                        // "T1,5,,N1".
                        sw.WriteLine("{0},{1},{2},{3}", dr["Token"], dr["TheValue"], null, dr["NewToken"]);
                    }
                }
            }
            finally
            {
                sw.Close();
            }
        }

        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="importFile"></param>
        public void Import(string importFile)
        {
            // Opens the connection and starts a transaction on it, so every line in the file is
            // applied together or not at all.
            StreamReader sr = new StreamReader(importFile);
            m_DB.Connection.Open();
            MYDBTransaction tran = m_DB.Connection.BeginTransaction();
            try
            {
                string lineStr = null;
                while ((lineStr = sr.ReadLine()) != null)
                {
                    // Each line needs at least four comma-separated fields. A shorter line throws
                    // an index error, which rolls back every line before it.
                    string[] fields = lineStr.Split(',');
                    string token = Parser.PrepareParamater(fields[0]);
                    string value = Parser.PrepareParamater(fields[1]);
                    string name = Parser.PrepareParamater(fields[2]);
                    string newToken = Parser.PrepareParamater(fields[3]);
                    // Existence is checked by newtoken alone, inside the same transaction, so a
                    // newtoken inserted by an earlier line of the same file counts as existing.
                    object count = DBHelper.ExecuteScalar(string.Format("select count(*) from projectinfodict where newtoken='{0}'", newToken), tran);
                    int existCount = int.Parse(count.ToString());
                    string update = null;
                    // For a newtoken that already exists, only thevalue is replaced, and the name
                    // and token read from the file are ignored. Otherwise the line is inserted as
                    // a user row. For example, "T1,5,Name,N1" updates the N1 row's value to 5 if
                    // N1 exists, and inserts a new user row if it does not.
                    if (existCount > 0)
                    {
                        update = string.Format("update projectinfodict set thevalue='{0}' where newtoken='{1}'", value, newToken);
                    }
                    else
                    {
                        string insert = "insert into projectinfodict(name,newtoken,token,thevalue,isuser) values('{0}','{1}','{2}','{3}',1)";
                        insert = string.Format(insert, name, newToken, token, value);
                        update = insert;
                    }
                    DBHelper.ExecuteSqlWithTransaction(update, tran);
                }
                tran.Commit();
            }
            catch
            {
                // Rolls back and rethrows, so a failed import changes no rows and the caller
                // sees the error.
                tran.Rollback();
                throw;
            }
            finally
            {
                // Runs on both success and failure, closing the file and the connection that
                // Import opened.
                sr.Close();
                m_DB.Connection.Close();
            }
        }

        #endregion

        /// <summary>
        /// Stays null until the first cached lookup or UpdateCache, and is replaced whole each
        /// time. Insert, Update, Delete and Import leave it unchanged.
        /// </summary>
        private global::System.Data.DataTable dtProjectInfoDictCache;

        /// <summary>
        /// 更新缓存
        /// </summary>
        public void UpdateCache()
        {
            dtProjectInfoDictCache = GetProjectInfoDictList();
        }

        /// <summary>
        /// 根据Token从缓存获取工程信息
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public ProjectInfo GetProjectInfoByTokenCache(string token)
        {
            if (dtProjectInfoDictCache == null)
            {
                UpdateCache();
            }
            if (dtProjectInfoDictCache != null)
            {
                // This exact token match is used only when exactly one row has that token.
                global::System.Data.DataRow[] rows = dtProjectInfoDictCache.Select("token='" + EscapeFilterValue(token) + "'");
                if (rows.Length == 1)
                {
                    return Parser.ParseFromDataRow<ProjectInfo>(rows[0]);
                }
                else if (rows.Length == 0)
                {
                    rows = dtProjectInfoDictCache.Select("newtoken='" + EscapeFilterValue(token) + "'");
                    if (rows.Length == 1)
                    {
                        return Parser.ParseFromDataRow<ProjectInfo>(rows[0]);
                    }
                }
            }
            return null;
        }

        private static string EscapeFilterValue(string value)
        {
            // Doubles single quotes so the value stays one literal in the Select filter. A null
            // value concatenates as empty and so matches empty tokens.
            return value == null ? null : value.Replace("'", "''");
        }
    }

}
