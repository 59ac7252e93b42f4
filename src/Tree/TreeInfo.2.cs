namespace Informant.DataProvider.Tree
{
    /// <summary>
    /// Plain holder for one tree's id and name; the parameterless constructor leaves ID 0 and Name
    /// null.
    /// </summary>
    public class TreeInfo
    {
        public TreeInfo()
        { }
        public TreeInfo(int id, string name)
        {
            m_ID = id;
            m_Name = name;
        }

        private int m_ID;

        /// <summary>
        /// 树ID
        /// </summary>
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        private string m_Name;
        /// <summary>
        /// 树名称
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
    }
}
