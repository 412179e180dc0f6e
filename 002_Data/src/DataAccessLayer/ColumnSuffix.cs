/*
 * Holds a single string constant used as a column-name suffix.
 */
namespace RenlaRa.DataAccessLayer
{
    class ColumnSuffix
    {
        public const string KeyParam = "_KeyParam";
    }
}
