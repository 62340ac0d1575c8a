/*
 * Names the source that raw data is taken from: HDB or RAWDB.
 */
namespace DataPreparerToolsAndDef
{
    public enum RawDataSource
    { 
        HDB,
        RAWDB,
    }
}
