/*
 * Declares empty parameterless constructors for FileTypeDictProvider and FileTypeInfo, setting no
 * state.
 */
namespace Informant.DataProvider.Project.Dict
{
    partial class FileTypeDictProvider
    {
        public FileTypeDictProvider()
        {
        }
    }

    public partial class FileTypeInfo
    {
        public FileTypeInfo()
        { 
        }
    }
}
