namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// 文件类型Provider
    /// </summary>
    public class FileTypeDictProvider
    {
        /// <summary>
        ///  内部构造函数，保证提供者只能由Master类构造
        /// </summary>
        internal FileTypeDictProvider()
        { 
        }
    }
}
