namespace Welririx.Core.CodeDefinitionAccess
{
    /// <summary>
    /// The access ids that guard adding, editing and deleting rows of a code table; -1 means no check.
    /// </summary>
    public class CodeDefAccessItem
    {
        public int AddAccess { get; set; }
        public int EditAccess { get; set; }
        public int DeleteAccess { get; set; }
    }
}
