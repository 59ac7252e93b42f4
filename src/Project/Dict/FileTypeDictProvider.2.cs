namespace Informant.DataProvider.Project.Dict
{
    /// <summary>
    /// Empty placeholder; it holds no state or behaviour.
    /// </summary>
    class FileTypeDictProvider
    {
        public FileTypeDictProvider()
        {
        }
    }

    public class FileTypeInfo
    {
        public FileTypeInfo()
        { 
        }
    }
}
