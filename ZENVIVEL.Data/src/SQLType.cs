/*
 * Names three database kinds with the fixed values 0, 1 and 2.
 */
namespace ZENVIVEL.Data
{
    public enum SQLType
    {
        MySQL=0,
        MsSQL=1,
        SQLite=2
    }
}
