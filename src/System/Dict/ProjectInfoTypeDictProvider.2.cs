namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// 项目信息文件类型
    /// </summary>
    public class ProjectInfoTypeDictProvider
    {
        /// <summary>
        ///  内部构造函数，保证提供者只能由Master类构造
        /// </summary>
        internal ProjectInfoTypeDictProvider()
        {
        }
       
    }
}
