using System;
using System.Text;
using System.Data;
using System.Reflection;

namespace Informant.DataProvider
{
    /// <summary>
    /// 分析数据的方法类。
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// 从DataRow中使用反射已取值。
        /// </summary>
        /// <typeparam name="T">Class。</typeparam>
        /// <param name="row">Row。</param>
        /// <returns>&lt;T&gt;</returns>
        public static T ParseFromDataRow<T>(DataRow row)
        {
            // Needs a public parameterless constructor; each public property whose name matches a
            // non-null column is assigned, others keep their defaults.
            T tObj = Activator.CreateInstance<T>();
            PropertyInfo[] ps = typeof(T).GetProperties();
            foreach(PropertyInfo p in ps)
            {
                if(row.Table.Columns.Contains(p.Name) && !row.IsNull(p.Name))
                {
                    // Only Int32 gets a conversion, so a database Int64 fills an int property;
                    // every other type is assigned as is and throws if the column type differs
                    // from the property type.
                    switch(p.PropertyType.Name)
                    {
                        case "Int32":
                            p.SetValue(tObj,Convert.ToInt32(row[p.Name]),null);
                            break;
                        default:
                            p.SetValue(tObj,row[p.Name],null);
                            break;
                    }
                }
            }
            return tObj;
        }

        /// <summary>
        /// 格式化日期时间表达。
        /// </summary>
        /// <param name="dateTime">DateTime。</param>
        /// <returns>System.String</returns>
        public static string FormatDateTimeString(DateTime dateTime)
        {
            // Fixed 24-hour pattern, e.g. 2:05 PM on 3 March 2020 gives "2020-03-03 14:05:09".
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 格式化日期时间表达。
        /// </summary>
        /// <param name="dateTimeText">DateTimeText。</param>
        /// <returns>System.String</returns>
        public static string FormatDateTimeString(string dateTimeText)
        {
            // Throws FormatException on text DateTime.Parse cannot read under the current culture.
            return FormatDateTimeString(DateTime.Parse(dateTimeText));
        }

        /// <summary>
        /// 全角转半角。
        /// </summary>
        /// <param name="strSBC">SBC。</param>
        /// <returns>System.String</returns>
        public static string SBC2DBC(string strSBC)
        {
            StringBuilder StrDBC = new StringBuilder(strSBC);
            for (int i = 0; i < StrDBC.Length; i++)
            {
                byte[] b = Encoding.Unicode.GetBytes(new char[] { StrDBC[i] }, 0, 1);
                // Full-width forms occupy U+FF01..U+FF5E, so in little-endian UTF-16 the high byte
                // is 255 and the low byte 1..0x5E; adding 32 to the low byte and clearing the high
                // byte maps U+FF01 to U+0021. Other U+FFxx characters, such as U+FFE5, stay.
                if (b.Length == 2 && b[1] == 255 && b[0] >= 0x01 && b[0] <= 0x5E)
                {
                    // The ideographic space U+3000 is not matched and stays unchanged.
                    b[0] = (byte)(b[0] + 32);
                    b[1] = 0;
                    StrDBC[i] = Encoding.Unicode.GetChars(b)[0];
                }
            }
            return StrDBC.ToString();
        }

        /// <summary>
        /// 预备SQL语句参数。
        /// </summary>
        /// <param name="paraValue">参数值。</param>
        /// <returns>修改后的参数值。</returns>
        public static string PrepareParamater(string paraValue)
        {
            StringBuilder stb = new StringBuilder(paraValue);
            // Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. O'Neil
            // becomes O''Neil; a null argument builds an empty string.
            return stb.Replace("'", "''").ToString();
        }
    }

}
