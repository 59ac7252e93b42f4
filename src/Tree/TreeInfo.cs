/*
 * Holds a tree's integer ID and name as a plain mutable value with no validation; the
 * parameterless constructor leaves ID at 0 and Name null.
 */
namespace Informant.DataProvider.Tree
{
    /// <summary>
    /// 树
    /// </summary>
    public class TreeInfo
    {
        private int m_ID;
        private string m_Name;

        public TreeInfo()
        {
        }
        
        public TreeInfo(int id, string name)
        {
            m_ID = id;
            m_Name = name;
        }
        /// <summary>
        /// 适用于目录树安全管理
        /// </summary>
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
        
    }
}
