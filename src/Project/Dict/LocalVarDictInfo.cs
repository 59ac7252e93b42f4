/*
 * Holds one local-variable dictionary entry as a plain data object: an integer ID plus name,
 * variable and value strings. Each property reads or writes its own backing field with no checks.
 */
namespace Informant.DataProvider.Project.Dict
{
    /// <summary>
    /// 局部变量字典信息。
    /// </summary>
    public class LocalVarDictInfo
    {
        /// <summary>
        /// ID值。
        /// </summary>
        private int m_ID;
        /// <summary>
        /// 名称。
        /// </summary>
        private string m_Name;
        /// <summary>
        /// 变量。
        /// </summary>
        private string m_Var;
        /// <summary>
        /// 值。
        /// </summary>
        private string m_TheValue;

        /// <summary>
        /// ID值。
        /// </summary>
        public int ID
        {
            // Parser.ParseFromDataRow converts Int32 properties with Convert.ToInt32, so an ID
            // column of another numeric type still fills this property. A NULL or absent ID column
            // leaves it at 0.
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }
        /// <summary>
        /// 名称。
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }
        /// <summary>
        /// 变量。
        /// </summary>
        public string Var
        {
            get
            {
                return m_Var;
            }
            set
            {
                m_Var = value;
            }
        }
        /// <summary>
        /// 值。
        /// </summary>
        public string TheValue
        {
            get
            {
                return m_TheValue;
            }
            set
            {
                m_TheValue = value;
            }
        }

    }
}
