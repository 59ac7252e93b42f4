/*
 * Carries one project-information dictionary entry: ID, name, token, value, a user-defined flag
 * and a separate NewToken string. All of them are plain get/set properties with no validation.
 */
namespace Informant.DataProvider.Project.Dict
{
    /// <summary>
    /// 工程信息字典项信息。
    /// </summary>
    public class ProjectInfo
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
        /// 代码。
        /// </summary>
        private string m_Token;
        /// <summary>
        /// 值。
        /// </summary>
        private string m_TheValue;
        /// <summary>
        /// 当为用户自定义时为真。
        /// </summary>
        private bool m_IsUser;

        /// <summary>
        /// ID值。
        /// </summary>
        public int ID
        {
            // ID stays 0 until set. When the object is filled by Parser.ParseFromDataRow, a NULL
            // ID column also leaves it at 0.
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
        /// 代码。
        /// </summary>
        public string Token
        {
            get
            {
                return m_Token;
            }
            set
            {
                m_Token = value;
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
        /// <summary>
        /// 当为用户自定义时为真。
        /// </summary>
        public bool IsUser
        {
            // IsUser defaults to false. InsertProjectInfoDictData writes isuser = 1 only when its
            // own flag is true and otherwise leaves the column out of the INSERT.
            get
            {
                return m_IsUser;
            }
            set
            {
                m_IsUser = value;
            }
        }
        private string m_NewToken;

        /// <summary>
        /// NewToken has its own field, so setting it leaves Token unchanged.
        /// InsertProjectInfoDictData takes no argument for it.
        /// </summary>
        public string NewToken
        {
            get { return m_NewToken; }
            set { m_NewToken = value; }
        }
    }
}
