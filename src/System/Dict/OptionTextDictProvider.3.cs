using System;
using System.Data;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// Reads and edits optiontextdict, either directly or through a cached copy of the whole table.
    /// </summary>
    public class OptionTextDictProvider
    {
        /// <summary>
        /// Filled on first cached lookup and replaced only by UpdateCache. The edit methods do not
        /// refresh it.
        /// </summary>
        private DataTable dtOptionTextDictCache;

        internal OptionTextDictProvider()
        {
        }

        /// <summary>
        /// Matching ignores case because both sides are upper-cased.
        /// </summary>
        public OptionTextDictInfo GetOptionTextDictInfoByVar(string var)
        {
            string strSql = string.Format("select * from optiontextdict where upper(var)='{0}'", Parser.PrepareParamater(var).ToUpper());
            DataTable dtRows = DataBase.DBHelper.DataTable(strSql);
            if (dtRows.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<OptionTextDictInfo>(dtRows.Rows[0]);
            }

            return null;
        }

        public DataTable GetOptionTextList()
        {
            string strSql = "select * from optiontextdict";
            return DataBase.DBHelper.DataTable(strSql);
        }

        /// <summary>
        /// When isuser is false the isuser column is left out, so it takes the table's default
        /// value.
        /// </summary>
        public void InsertOptionTextDictData(string name, string var, string text, bool isuser)
        {
            string strSql = null;

            name = Parser.PrepareParamater(name);
            var = Parser.PrepareParamater(var);
            text = Parser.PrepareParamater(text);

            if (isuser)
            {
                strSql = string.Format("insert into optiontextdict(name,var,text,isuser) values('{0}','{1}','{2}',1)", name, var, text);
            }
            else
            {
                strSql = string.Format("insert into optiontextdict(name,var,text) values('{0}','{1}','{2}')", name, var, text);
            }

            DataBase.DBHelper.ExecuteSql(strSql);
        }

        public void UpdateOptionTextDict(int id, string name, string text)
        {
            string strSql = string.Format("update optiontextdict set name='{0}',text='{1}' where id={2}", Parser.PrepareParamater(name), Parser.PrepareParamater(text), id);
            DataBase.DBHelper.ExecuteSql(strSql);
        }

        /// <summary>
        /// Only user-added rows are deleted. An id of a built-in row changes nothing.
        /// </summary>
        public void Delete(int id)
        {
            string strSql = string.Format("delete from optiontextdict where id={0} and isuser=1", id);
            DataBase.DBHelper.ExecuteSql(strSql);
        }

        public void UpdateCache()
        {
            dtOptionTextDictCache = GetOptionTextList();
        }

        /// <summary>
        /// Unlike the direct lookup, this match uses DataTable.Select and goes by the column's
        /// CaseSensitive setting. It returns null when there are zero matches and also when there
        /// are two or more.
        /// </summary>
        public OptionTextDictInfo GetOptionTextDictInfoByVarCache(string var)
        {
            if (dtOptionTextDictCache == null)
            {
                UpdateCache();
            }

            if (dtOptionTextDictCache != null)
            {
                DataRow[] rows = dtOptionTextDictCache.Select("var='"+ Parser.PrepareParamater(var) +"'");
                if (rows.Length == 1)
                {
                    return Parser.ParseFromDataRow<OptionTextDictInfo>(rows[0]);
                }
            }

            return null;
        }
    }
}
