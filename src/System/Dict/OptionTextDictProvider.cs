/*
 * Manages the optiontextdict table of named text options keyed by var, with a flag that marks
 * entries added by users. Direct lookups query the database. GetOptionTextDictInfoByVarCache
 * instead reads a copy of the whole table that is loaded on first use and replaced only by
 * UpdateCache. The insert, update and delete methods never touch that copy, so callers must call
 * UpdateCache after a change for cached lookups to see it.
 */
using System;
using System.Data;

namespace Informant.DataProvider.System.Dict
{
    public class OptionTextDictProvider
    {
        internal OptionTextDictProvider()
        {
        }
        /// <summary>
        /// Doubles single quotes so a var can sit inside a quoted DataTable.Select filter.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Null until UpdateCache first runs, whether it is called directly or from the cached
        /// lookup.
        /// </summary>
        DataTable dtOptionTextDictCache;
        public OptionTextDictInfo GetOptionTextDictInfoByVar(string var)
        {
            // Both the column and the prepared var are upper-cased, so the match ignores case.
            // Only the first matching row is returned, and null when there is none.
            string sql = string.Format("select * from optiontextdict where upper(var)='{0}'", Parser.PrepareParamater(var).ToUpper());
            DataTable dt = DataBase.DBHelper.DataTable(sql);
            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<OptionTextDictInfo>(dt.Rows[0]);
            }
            else
            {
                return null;
            }
        }
        public DataTable GetOptionTextList()
        {
            return DataBase.DBHelper.DataTable("select * from optiontextdict");
        }

        public void InsertOptionTextDictData(string name, string var, string text,bool isuser)
        {
            string sql=null;
            name=Parser.PrepareParamater(name);
            var=Parser.PrepareParamater(var);
            text=Parser.PrepareParamater(text);
            // Entries with isuser false omit the column, so it takes its database default. User
            // entries store 1, which is the value Delete requires.
            if(isuser)
            {
                sql = string.Format("insert into optiontextdict(name,var,text,isuser) values('{0}','{1}','{2}',1)", name, var, text);                
            }
            else
            {            
                sql = string.Format("insert into optiontextdict(name,var,text) values('{0}','{1}','{2}')", name, var, text);
            }
            DataBase.DBHelper.ExecuteSql(sql);
        }
        public void UpdateOptionTextDict(int id, string name, string text)
        {
            string sql = string.Format("update optiontextdict set name='{0}',text='{1}' where id={2}"
                , Parser.PrepareParamater(name), Parser.PrepareParamater(text), id);
            DataBase.DBHelper.ExecuteSql(sql);
        }
        public void Delete(int id)
        {
            // Because of the isuser=1 condition, an entry inserted with isuser false is never
            // removed here; such a call simply matches no row.
            string sql = string.Format("delete from optiontextdict where id={0} and isuser=1",id);
            DataBase.DBHelper.ExecuteSql(sql);
        }
        public void UpdateCache()
        {
            dtOptionTextDictCache = GetOptionTextList();
        }
        public OptionTextDictInfo GetOptionTextDictInfoByVarCache(string var)
        {
            if (dtOptionTextDictCache == null)
            {
                UpdateCache();
            }
            if (dtOptionTextDictCache != null)
            {
                // Unlike the direct lookup, which takes the first of several matches, this returns
                // null when the var matches no row or more than one.
                DataRow[] drs = dtOptionTextDictCache.Select("var='" + EscapeFilterValue(var) + "'");
                if (drs.Length == 1)
                {
                    return Parser.ParseFromDataRow<OptionTextDictInfo>(drs[0]);
                }
            }
            return null;
        }
    }
}
