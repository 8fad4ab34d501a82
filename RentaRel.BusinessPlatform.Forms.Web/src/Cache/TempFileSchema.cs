/*
 * Column names of the TEMP_FILE table, shared by TempFile's SQL text and its reader mapping.
 * GetFullColumnName qualifies a column, so Id gives "TEMP_FILE.T_ID".
 */
namespace RentaRel.BusinessPlatform.Forms.Web.Cache
{
    public static class TempFileSchema
    {
        public const string TableName = "TEMP_FILE";
        public const string Id = "T_ID";
        public const string FormEntryId = "T_FORM_ENTRY_ID";
        public const string FileName = "T_NAME";
        public const string FileData = "T_DATA";
        public const string CreationDate = "T_CREATION_DATE";
        public const string SessionId = "T_SESSION_ID";
        public const string ControlInstanceId = "T_CONTROL_INSTANCE_ID";

        public static string GetFullColumnName(string a_columnName)
        {
            return $"{TableName}.{a_columnName}";
        }
    }
}
